/*
 * Sells skins for osleurium. ConfigureSkin shows the price and caches the balance. PurchaseSkin
 * then spends it, equips the skin, stamps its purchase time, refreshes the labels, saves and hides
 * the panel. When the cached balance is too low, it opens iapPanel through the lobby Menu instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BuySkin : MonoBehaviour {

	public DataNode dataNode;

	public GameObject lobbyManager;

	public RectTransform iapPanel;

	public int currentSkin;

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
		osleurium = dataNode.GetOsleurium ();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ConfigureSkin(int s)
	{
		// A skin's price equals its index in osleurium: skin 5 costs 5, and skin 0 costs nothing.
		amountText.text = s.ToString ();
		currentSkin = s;
		// Re-read here so that spending done since Awake is reflected in the check in
		// PurchaseSkin.
		osleurium = dataNode.GetOsleurium ();
	}

	public void PurchaseSkin()
	{
		audioSource.PlayOneShot (buttonSound);

		if (osleurium >= currentSkin) {
			dataSet = false;
			dataNode.SetCurrentSkin (currentSkin);
			dataNode.SetOsleurium (osleurium - currentSkin);
			// Purchase time is stored as DateTime.ToBinary, which packs the ticks together with
			// the DateTimeKind into one long.
			dataNode.SetSkin (currentSkin, DateTime.Now.ToBinary ());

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
