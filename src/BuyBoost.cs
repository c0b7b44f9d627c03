/*
 * Sells per-tank stat upgrades for money and draws the current tank's four stat bars with their
 * labels. Awake finds the DataNode tagged "dataNode", caches the balance, and fills the bars and
 * currency labels. ConfigureBoost must run before PurchaseBoost: it picks the stat, re-reads the
 * balance and caches the stat's level in boostLevel. PurchaseBoost raises that level by one and
 * charges the old level's price. It then redraws everything, re-runs ConfigureBoost for the next
 * price and saves. If the cached balance is short, it switches the lobby Menu to iapPanel instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyBoost : MonoBehaviour {

	public GameObject lobbyManager;

	public DataNode dataNode;

	public RectTransform iapPanel;

	/// <summary>
	/// Stat index passed to GetUpgrade. The bar code maps 0 to armor, 1 to speed, 2 to reload and 3
	/// to damage.
	/// </summary>
	public int currentBoost;

	public GameObject buyButton;

	public Text amountText;

	public Text moneyText;

	public Text osleuriumText;

	public Text fuelText;

	public Text armorText;
	public RectTransform armorBar;
	public Text armorPlusText;
	public Text speedText;
	public RectTransform speedBar;
	public Text speedPlusText;
	public Text reloadText;
	public RectTransform reloadBar;
	public Text reloadPlusText;
	public Text damageText;
	public RectTransform damageBar;
	public Text damagePlusText;

	public AudioClip buttonSound;

	/// <summary>
	/// Copy of the DataNode balance taken in Awake and again in each ConfigureBoost. PurchaseBoost
	/// tests and charges against this copy, not a fresh read.
	/// </summary>
	public int money;

	/// <summary>
	/// Level of currentBoost for the current tank as read in ConfigureBoost. PurchaseBoost charges
	/// for this level and stores this value plus one.
	/// </summary>
	private int boostLevel;

	private int currentTank;

	private string[] dataReturn;

	private AudioSource audioSource;

	/// <summary>
	/// Reads the balance and draws the stat bars once on wake. Tank 3 shares tank 0's bases.
	/// </summary>
	void Awake()
	{
		audioSource = gameObject.GetComponent<AudioSource>();

		dataNode = GameObject.FindGameObjectWithTag ("dataNode").GetComponent<DataNode>();
		money = dataNode.GetMoney ();

		if (dataNode.GetCurrentTank () == 0 || dataNode.GetCurrentTank () == 3) {
			// Each bar's x scale is (base + upgrade level) / 100, and the plus label shows base +
			// level. For example, tank 0 with armor level 4 gives scale 0.54 and text 54. The
			// two-argument Vector3 sets z to 0.
			armorBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0))/100f), 1f);
			speedBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1))/100f), 1f);
			reloadBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2))/100f), 1f);
			damageBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3))/100f), 1f);
			armorPlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)).ToString ();
			speedPlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)).ToString ();
			reloadPlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)).ToString ();
			damagePlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)).ToString ();
		} else if (dataNode.GetCurrentTank () == 1) {
			// Tank 1 uses base 40 for armor and damage and 65 for speed and reload; tank 2 below
			// reverses this with 60 and 35. Any other tank index leaves the bars and plus labels
			// as they were.
			armorBar.localScale = new Vector3 (1f * ((40f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0))/100f), 1f);
			speedBar.localScale = new Vector3 (1f * ((65f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1))/100f), 1f);
			reloadBar.localScale = new Vector3 (1f * ((65f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2))/100f), 1f);
			damageBar.localScale = new Vector3 (1f * ((40f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3))/100f), 1f);
			armorPlusText.text = (40 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)).ToString ();
			speedPlusText.text = (65 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)).ToString ();
			reloadPlusText.text = (65 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)).ToString ();
			damagePlusText.text = (40 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)).ToString ();
		} else if (dataNode.GetCurrentTank () == 2) {
			armorBar.localScale = new Vector3 (1f * ((60f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0))/100f), 1f);
			speedBar.localScale = new Vector3 (1f * ((35f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1))/100f), 1f);
			reloadBar.localScale = new Vector3 (1f * ((35f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2))/100f), 1f);
			damageBar.localScale = new Vector3 (1f * ((60f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3))/100f), 1f);
			armorPlusText.text = (60 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)).ToString ();
			speedPlusText.text = (35 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)).ToString ();
			reloadPlusText.text = (35 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)).ToString ();
			damagePlusText.text = (60 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)).ToString ();
		}

		// Currency labels are filled straight from DataNode rather than from the cached money
		// field.
		moneyText.text = dataNode.GetMoney ().ToString ();
		osleuriumText.text = dataNode.GetOsleurium ().ToString ();
		fuelText.text = dataNode.GetFuel ().ToString ();
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Selects the stat to sell, refreshes the cached balance and level, and shows either the price
	/// or the max-level state.
	/// </summary>
	public void ConfigureBoost(int s)
	{
		currentBoost = s;
		money = dataNode.GetMoney ();

		boostLevel = dataNode.GetUpgrade (dataNode.GetCurrentTank (), currentBoost);

		// Level 10 is the cap shown to the player: at 10 or more the buy button is hidden and the
		// label reads Max Level.
		if (dataNode.GetUpgrade (dataNode.GetCurrentTank (), currentBoost) < 10) {
			buyButton.SetActive (true);
			// Price is 1750 * level - 1250 for the stat's current level. Level 2 costs 3500 - 1250
			// = 2250, and level 9 costs 14500.
			amountText.text = "$ " + (1750 * dataNode.GetUpgrade (dataNode.GetCurrentTank (), currentBoost) - 1250).ToString ();
		} else {
			buyButton.SetActive (false);
			amountText.text = "Max Level.";
		}
	}

	public void PurchaseBoost()
	{
		// The click sound plays whether or not the purchase goes through.
		audioSource.PlayOneShot (buttonSound);

		// Price comes from the stored level, which still equals boostLevel at this point. It is
		// compared with the money copied during ConfigureBoost.
		if (money >= 1750 * dataNode.GetUpgrade (dataNode.GetCurrentTank(), currentBoost) - 1250) {
			// The level is raised before charging, but the charge uses boostLevel, the
			// pre-purchase level. That keeps the amount equal to the price tested above even
			// though GetUpgrade now returns the new level.
			dataNode.SetUpgrade (dataNode.GetCurrentTank (), currentBoost, boostLevel + 1);
			dataNode.SetMoney (money - (1750 * boostLevel - 1250));

			// Redraw all four bars with the same per-tank bases as Awake so the raised stat shows
			// at once.
			if (dataNode.GetCurrentTank () == 0 || dataNode.GetCurrentTank () == 3) {
				armorBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0))/100f), 1f);
				speedBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1))/100f), 1f);
				reloadBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2))/100f), 1f);
				damageBar.localScale = new Vector3 (1f * ((50f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3))/100f), 1f);
				armorPlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)).ToString ();
				speedPlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)).ToString ();
				reloadPlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)).ToString ();
				damagePlusText.text = (50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)).ToString ();
			} else if (dataNode.GetCurrentTank () == 1) {
				armorBar.localScale = new Vector3 (1f * ((40f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0))/100f), 1f);
				speedBar.localScale = new Vector3 (1f * ((65f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1))/100f), 1f);
				reloadBar.localScale = new Vector3 (1f * ((65f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2))/100f), 1f);
				damageBar.localScale = new Vector3 (1f * ((40f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3))/100f), 1f);
				armorPlusText.text = (40 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)).ToString ();
				speedPlusText.text = (65 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)).ToString ();
				reloadPlusText.text = (65 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)).ToString ();
				damagePlusText.text = (40 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)).ToString ();
			} else if (dataNode.GetCurrentTank () == 2) {
				armorBar.localScale = new Vector3 (1f * ((60f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0))/100f), 1f);
				speedBar.localScale = new Vector3 (1f * ((35f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1))/100f), 1f);
				reloadBar.localScale = new Vector3 (1f * ((35f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2))/100f), 1f);
				damageBar.localScale = new Vector3 (1f * ((60f + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3))/100f), 1f);
				armorPlusText.text = (60 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)).ToString ();
				speedPlusText.text = (35 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)).ToString ();
				reloadPlusText.text = (35 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)).ToString ();
				damagePlusText.text = (60 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)).ToString ();
			}

			moneyText.text = dataNode.GetMoney ().ToString ();
			osleuriumText.text = dataNode.GetOsleurium ().ToString ();
			fuelText.text = dataNode.GetFuel ().ToString ();
			// Re-running ConfigureBoost re-reads the new balance and level, shows the next price,
			// and hides the button once level 10 is reached.
			ConfigureBoost (currentBoost);
			// Saved only after both the level and the balance have been updated.
			dataNode.SaveData ();
		} else {
			// Not enough money: give the lobby Menu its SimpleBack as the back action, then switch
			// it to iapPanel.
			lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu>().SimpleBack;

			lobbyManager.GetComponent<Menu> ().ChangeTo (iapPanel);
		}
	}
}
