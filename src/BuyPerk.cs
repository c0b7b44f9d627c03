/*
 * Sells perks for osleurium. ConfigurePerk shows the price and caches the balance. PurchasePerk
 * then spends it, equips the perk, stamps its purchase time, refreshes the labels, saves and hides
 * the panel, or opens iapPanel when the balance is short.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BuyPerk : MonoBehaviour {

	public DataNode dataNode;

	public GameObject lobbyManager;

	public RectTransform iapPanel;

	public int currentPerk;

	public Text amountText;

	public Text moneyText;

	public Text osleuriumText;

	public Text fuelText;

	public AudioClip buttonSound;

	public int osleurium;

	private bool dataSet;

	private AudioSource audioSource;

	void Awake()
	{
		audioSource = gameObject.GetComponent<AudioSource>();

		dataNode = GameObject.FindGameObjectWithTag ("dataNode").GetComponent<DataNode>();
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	public void ConfigurePerk(int p)
	{
		// Price is 2 * p osleurium, shown without a currency sign; perk 4 costs 8.
		amountText.text = (2 * p).ToString ();
		currentPerk = p;
		// The balance is read only here, so PurchasePerk compares against the balance as it was at
		// configure time.
		osleurium = dataNode.GetOsleurium ();
	}

	public void PurchasePerk()
	{
		audioSource.PlayOneShot (buttonSound);

		if (osleurium >= 2 * currentPerk) {
			dataSet = false;
			dataNode.SetCurrentPerk (currentPerk);
			dataNode.SetOsleurium (osleurium - 2 * currentPerk);
			// Purchase time is stored as DateTime.ToBinary, which packs the ticks together with
			// the DateTimeKind into one long.
			dataNode.SetPerk (currentPerk, DateTime.Now.ToBinary ());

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
