/*
 * Sells emblems for money and equips them. ConfigureEmblem must run first to pick the emblem, show
 * its price and cache the balance that PurchaseEmblem tests. A successful purchase charges, marks
 * the emblem owned, equips it, refreshes the labels, saves and hides this panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyEmblem : MonoBehaviour {

	public DataNode dataNode;

	public GameObject lobbyManager;

	public int[] emblemAmount = new int[0];

	public RectTransform iapPanel;

	public int currentEmblem;

	public Text amountText;

	public Text moneyText;

	public Text osleuriumText;

	public Text fuelText;

	public AudioClip buttonSound;

	public int money;

	private AudioSource audioSource;

	void Awake()
	{
		audioSource = gameObject.GetComponent<AudioSource>();

		dataNode = GameObject.FindGameObjectWithTag ("dataNode").GetComponent<DataNode>();
		money = dataNode.GetMoney ();
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	public void ConfigureEmblem(int e)
	{
		currentEmblem = e;
		money = dataNode.GetMoney ();
		// Price is 500 * e + 500, so emblem 0 costs 500 and emblem 3 costs 2000.
		amountText.text = "$ " + (500*e + 500).ToString ();
	}

	public void PurchaseEmblem()
	{
		audioSource.PlayOneShot (buttonSound);

		// An emblem flagged 0 in DataNode is bought here. One flagged 1 is equipped below for free
		// and the panel stays open. Every other case opens iapPanel.
		if (money >= 500*currentEmblem + 500 && dataNode.GetEmblem(currentEmblem) == 0) {
			dataNode.SetEmblem (currentEmblem, 1);
			dataNode.SetCurrentEmblem (currentEmblem);
			dataNode.SetMoney (money - (500*currentEmblem + 500));

			moneyText.text = dataNode.GetMoney ().ToString ();
			osleuriumText.text = dataNode.GetOsleurium ().ToString ();
			fuelText.text = dataNode.GetFuel ().ToString ();
			dataNode.SaveData ();

			gameObject.SetActive (false);
		} else if (dataNode.GetEmblem (currentEmblem) == 1) {
			dataNode.SetCurrentEmblem (currentEmblem);
			dataNode.SaveData ();
		} else {
			lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu>().SimpleBack;

			lobbyManager.GetComponent<Menu> ().ChangeTo (iapPanel);
		}
	}
}
