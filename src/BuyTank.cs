/*
 * Sells tanks for money. ConfigureTank sets the tank, shows its price and caches the balance.
 * PurchaseTank makes the tank current, charges it, flags it owned, refreshes the labels, saves and
 * hides this panel. If the cached balance is short, it opens iapPanel through the lobby Menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyTank : MonoBehaviour {

	public DataNode dataNode;

	public GameObject lobbyManager;

	public RectTransform iapPanel;

	public int currentTank;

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

	public void ConfigureTank(int t)
	{
		// Price is 10000 * t money: tank 2 costs 20000, and tank 0 costs nothing.
		amountText.text = "$ " + (10000 * t).ToString ();
		currentTank = t;
		money = dataNode.GetMoney ();
	}

	public void PurchaseTank()
	{
		audioSource.PlayOneShot (buttonSound);

		if (money >= 10000 * currentTank) {
			// The tank is made current first. The cost is then deducted from the balance cached in
			// ConfigureTank, and the tank is flagged 1 in DataNode before saving.
			dataNode.SetCurrentTank (currentTank);

			dataNode.SetMoney (money - 10000*currentTank);
			dataNode.SetTank (currentTank, 1);
			moneyText.text = dataNode.GetMoney ().ToString ();
			osleuriumText.text = dataNode.GetOsleurium ().ToString ();
			fuelText.text = dataNode.GetFuel ().ToString ();
			dataNode.SaveData ();

			gameObject.SetActive (false);
		} else {
			lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu>().SimpleBack;

			lobbyManager.GetComponent<Menu> ().ChangeTo (iapPanel);
		}
	}
}
