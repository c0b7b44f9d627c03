/*
 * Runs the lobby's tank customization screen: it shows one of four tank models, applies skin and
 * emblem materials, and opens the buy panels for items that are locked. Tanks and emblems are
 * checked against a 1/0 ownership flag in DataNode. Skins and perks are stored as a binary
 * DateTime purchase time and count as active for six hours. Awake finds the models, and Update
 * applies DataNode's stored selection once the data is valid. The Set methods let the player
 * preview an item, and ChangeBackSkin and ChangeBackTank restore the stored selection if the item
 * was not bought.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TankCustomization : MonoBehaviour {

	public GameObject lobbyManager;
	public DataNode dataNode;
	public RectTransform customizePanel;
	public RectTransform storagePanel;
	public RectTransform boostPanel;
	public RectTransform skinPanel;
	public RectTransform emblemPanel;
	public RectTransform perkPanel;
	public RectTransform buyTankPanel;
	public RectTransform buySkinPanel;
	public RectTransform buyEmblemPanel;
	public RectTransform buyBoostPanel;
	public RectTransform buyPerkPanel;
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
	public Material[] Skins = new Material[0];
	public Material[] Emblems = new Material[0];
	public AudioClip buttonSound;

	/// <summary>
	/// Parallel arrays indexed by tank number 0 to 3, where Body[i] and Emblem[i] are children of
	/// Tanks[i].
	/// </summary>
	private GameObject[] Tanks = new GameObject[4];
	private GameObject[] Body = new GameObject[4];
	private GameObject[] Emblem = new GameObject[4];
	private AudioSource audioSource;
	/// <summary>
	/// Stays false until Update has applied the stored selection, and UpdateData sets it back to
	/// false so the selection is applied again.
	/// </summary>
	private bool checkedData = false;
	/// <summary>
	/// These can hold a previewed, unbought choice, so they may differ from DataNode's stored
	/// values.
	/// </summary>
	public int currentTank;
	public int currentSkin;
	public int currentEmblem;
	private int currentPerk;

	void Awake()
	{
		// GameObject.Find only returns active objects, so all four tanks must be active in the
		// scene before this runs, and only then are tanks 1 to 3 hidden.
		Tanks [0] = GameObject.Find ("Tank0").gameObject;
		Tanks [1] = GameObject.Find ("Tank1").gameObject;
		Tanks [2] = GameObject.Find ("Tank2").gameObject;
		Tanks [3] = GameObject.Find ("Tank3").gameObject;

		for (int i = 0; i < Tanks.Length; i++) {
			if (i == 0) {
				Tanks [i].SetActive (true);
			} else {
				Tanks [i].SetActive (false);
			}
		}

		audioSource = gameObject.GetComponent<AudioSource> ();
		// Needs a scene object tagged "dataNode" that has a DataNode component.
		dataNode = GameObject.FindGameObjectWithTag ("dataNode").GetComponent<DataNode> ();

		for (int i = 0; i < Tanks.Length; i++) {
			// Transform.Find also finds children of inactive objects, so these lookups still work
			// after the loop above has hidden tanks 1 to 3.
			Body [i] = Tanks [i].transform.Find ("Mesh/Body").gameObject;
			Emblem [i] = Tanks [i].transform.Find ("Emblem").gameObject;
		}
	}

	// Use this for initialization
	void Start () {

	}

	void Update()
	{
		// Waits for DataNode to report valid data, then runs once until UpdateData clears
		// checkedData.
		if (dataNode.DataValid () && !checkedData) {
			currentTank = dataNode.GetCurrentTank ();
			currentSkin = dataNode.GetCurrentSkin ();
			currentEmblem = dataNode.GetCurrentEmblem ();
			currentPerk = dataNode.GetCurrentPerk ();

			// Skin 0 never expires. Any other skin is kept only if fewer than six hours have
			// passed since its stored purchase time. For example, a skin bought 7 hours ago is
			// reset to 0 in DataNode.
			if (currentSkin != 0) {
				DateTime boughtDate = System.DateTime.FromBinary (dataNode.GetSkin (currentSkin));
				TimeSpan difference = System.DateTime.Now.Subtract (boughtDate);
				double totalHours = difference.TotalHours;

				if (totalHours < 6) {
					currentSkin = currentSkin;
				} else {
					dataNode.SetCurrentSkin (0);
					currentSkin = 0;
				}
			} else {
				
			}
			// Perks follow the same six-hour rule as skins, with perk 0 exempt.
			if (currentPerk != 0) {
				DateTime boughtDate = System.DateTime.FromBinary (dataNode.GetPerk (currentPerk));
				TimeSpan difference = System.DateTime.Now.Subtract (boughtDate);
				double totalHours = difference.TotalHours;

				if (totalHours < 6) {
					currentPerk = currentPerk;
				} else {
					dataNode.SetCurrentPerk (0);
					currentPerk = 0;
				}
			}

			if (currentTank == 0) {
				Tanks [0].SetActive (true);
				Tanks [1].SetActive (false);
				Tanks [2].SetActive (false);
				Tanks [3].SetActive (false);
			} else if (currentTank == 1) {
				Tanks [0].SetActive (false);
				Tanks [1].SetActive (true);
				Tanks [2].SetActive (false);
				Tanks [3].SetActive (false);
			} else if (currentTank == 2) {
				Tanks [0].SetActive (false);
				Tanks [1].SetActive (false);
				Tanks [2].SetActive (true);
				Tanks [3].SetActive (false);
			} else if (currentTank == 3) {
				Tanks [0].SetActive (false);
				Tanks [1].SetActive (false);
				Tanks [2].SetActive (false);
				Tanks [3].SetActive (true);
			}
			// The stored indices pick entries straight from Skins and Emblems, so those arrays
			// must cover every index DataNode can return.
			Body[currentTank].GetComponent<MeshRenderer> ().material = Skins[currentSkin];
			Emblem [currentTank].GetComponent<MeshRenderer> ().material = Emblems [currentEmblem];
			checkedData = true;
		}
	}
	/// <summary>
	/// Makes the next Update reapply DataNode's stored tank, skin, emblem and perk.
	/// </summary>
	public void UpdateData()
	{
		checkedData = false;
	}
	public void OnClickStorage()
	{
		// Each panel button first sets Menu's back action to SimpleBack, then switches Menu to its
		// panel.
		lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu> ().SimpleBack;
		lobbyManager.GetComponent<Menu>().ChangeTo (storagePanel);
	}
	public void OnClickBoost()
	{
		// Reads the stored tank, not the previewed currentTank. The bases for armor, speed, reload
		// and damage are 50/50/50/50 for tanks 0 and 3, 40/65/65/40 for tank 1, and 60/35/35/60
		// for tank 2. Upgrade slots 0 to 3 map to those four stats in that order.
		if (dataNode.GetCurrentTank () == 0 || dataNode.GetCurrentTank () == 3) {
			// Each bar's scale is (base + upgrade) / 100. For example, tank 1 has a speed base of
			// 65, so an upgrade of 10 gives a scale of 0.75 and a label of "75". Tank 3 shares tank
			// 0's bases.
			armorBar.localScale = new Vector3 (1f * ((float)(50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)) / 100), 1f);
			speedBar.localScale = new Vector3 (1f * ((float)(50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)) / 100), 1f);
			reloadBar.localScale = new Vector3 (1f * ((float)(50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)) / 100), 1f);
			damageBar.localScale = new Vector3 (1f * ((float)(50 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)) / 100), 1f);

			armorPlusText.text = (50 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 0)).ToString();
			speedPlusText.text = (50 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 1)).ToString();
			reloadPlusText.text = (50 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 2)).ToString();
			damagePlusText.text = (50 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 3)).ToString();
		} else if (dataNode.GetCurrentTank () == 1) {
			armorBar.localScale = new Vector3 (1f * ((float)(40 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)) / 100), 1f);
			speedBar.localScale = new Vector3 (1f * ((float)(65 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)) / 100), 1f);
			reloadBar.localScale = new Vector3 (1f * ((float)(65 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)) / 100), 1f);
			damageBar.localScale = new Vector3 (1f * ((float)(40 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)) / 100), 1f);

			armorPlusText.text = (40 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 0)).ToString();
			speedPlusText.text = (65 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 1)).ToString();
			reloadPlusText.text = (65 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 2)).ToString();
			damagePlusText.text = (40 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 3)).ToString();
		} else if (dataNode.GetCurrentTank () == 2) {
			armorBar.localScale = new Vector3 (1f * ((float)(60 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 0)) / 100), 1f);
			speedBar.localScale = new Vector3 (1f * ((float)(35 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 1)) / 100), 1f);
			reloadBar.localScale = new Vector3 (1f * ((float)(35 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 2)) / 100), 1f);
			damageBar.localScale = new Vector3 (1f * ((float)(60 + dataNode.GetUpgrade (dataNode.GetCurrentTank (), 3)) / 100), 1f);

			armorPlusText.text = (60 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 0)).ToString();
			speedPlusText.text = (35 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 1)).ToString();
			reloadPlusText.text = (35 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 2)).ToString();
			damagePlusText.text = (60 + dataNode.GetUpgrade(dataNode.GetCurrentTank (), 3)).ToString();
		}

		lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu> ().SimpleBack;
		lobbyManager.GetComponent<Menu>().ChangeTo (boostPanel);
	}
	public void OnClickSkin()
	{
		lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu> ().SimpleBack;
		lobbyManager.GetComponent<Menu>().ChangeTo (skinPanel);
	}
	public void OnClickEmblem()
	{
		lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu> ().SimpleBack;
		lobbyManager.GetComponent<Menu>().ChangeTo (emblemPanel);
	}
	public void OnClickPerk()
	{
		lobbyManager.GetComponent<Menu> ().backDelegate = lobbyManager.GetComponent<Menu> ().SimpleBack;
		lobbyManager.GetComponent<Menu>().ChangeTo (perkPanel);
	}

	public void SetTank(int t)
	{
		// Shows model t first, so a tank the player does not own is still previewed.
		for (int i = 0; i < Tanks.Length; i++) {
			if (i == t) {
				Tanks [i].SetActive (true);
			} else {
				Tanks [i].SetActive (false);
			}
		}
		audioSource.PlayOneShot (buttonSound);
		// An owned tank (flag 1) becomes the stored selection. A tank that is not owned (flag 0)
		// opens the buy panel for t and changes only currentTank. Any other flag value changes
		// nothing but the shown model. SaveData runs in every case.
		if (dataNode.GetTank (0) == 1 && t == 0) {
			buyTankPanel.gameObject.SetActive (false);
			currentTank = t;
			Tanks [0].SetActive (true);
			Tanks [1].SetActive (false);
			Tanks [2].SetActive (false);
			Tanks [3].SetActive (false);
			// Uses DataNode's stored skin rather than currentSkin, so a previewed skin that was
			// not bought does not carry over to the new tank.
			Body[currentTank].GetComponent<MeshRenderer>().material = Skins[dataNode.GetCurrentSkin ()];
			Emblem[currentTank].GetComponent<MeshRenderer> ().material = Emblems [currentEmblem];
			dataNode.SetCurrentTank (t);
		} else if (dataNode.GetTank (1) == 1 && t == 1) {
			buyTankPanel.gameObject.SetActive (false);
			currentTank = t;
			Tanks [0].SetActive (false);
			Tanks [1].SetActive (true);
			Tanks [2].SetActive (false);
			Tanks [3].SetActive (false);
			Body[currentTank].GetComponent<MeshRenderer>().material = Skins[dataNode.GetCurrentSkin ()];
			Emblem[currentTank].GetComponent<MeshRenderer> ().material = Emblems [currentEmblem];
			dataNode.SetCurrentTank (t);
		} else if (dataNode.GetTank (2) == 1 && t == 2) {
			buyTankPanel.gameObject.SetActive (false);
			currentTank = t;
			Tanks [0].SetActive (false);
			Tanks [1].SetActive (false);
			Tanks [2].SetActive (true);
			Tanks [3].SetActive (false);
			Body[currentTank].GetComponent<MeshRenderer>().material = Skins[dataNode.GetCurrentSkin ()];
			Emblem[currentTank].GetComponent<MeshRenderer> ().material = Emblems [currentEmblem];
			dataNode.SetCurrentTank (t);
		} else if (dataNode.GetTank (3) == 1 && t == 3) {
			buyTankPanel.gameObject.SetActive (false);
			currentTank = t;
			Tanks [0].SetActive (false);
			Tanks [1].SetActive (false);
			Tanks [2].SetActive (false);
			Tanks [3].SetActive (true);
			Body[currentTank].GetComponent<MeshRenderer>().material = Skins[dataNode.GetCurrentSkin ()];
			Emblem[currentTank].GetComponent<MeshRenderer> ().material = Emblems [currentEmblem];
			dataNode.SetCurrentTank (t);
		} else if (dataNode.GetTank (0) == 0 && t == 0) {
			buyTankPanel.gameObject.SetActive (true);
			buyTankPanel.GetComponent<BuyTank> ().ConfigureTank (t);
			currentTank = t;
		} else if (dataNode.GetTank (1) == 0 && t == 1) {
			buyTankPanel.gameObject.SetActive (true);
			buyTankPanel.GetComponent<BuyTank> ().ConfigureTank (t);
			currentTank = t;
		} else if (dataNode.GetTank (2) == 0 && t == 2) {
			buyTankPanel.gameObject.SetActive (true);
			buyTankPanel.GetComponent<BuyTank> ().ConfigureTank (t);
			currentTank = t;
		} else if (dataNode.GetTank (3) == 0 && t == 3) {
			buyTankPanel.gameObject.SetActive (true);
			buyTankPanel.GetComponent<BuyTank> ().ConfigureTank (t);
			currentTank = t;
		}
		dataNode.SaveData ();
	}
	public void SetSkin(int c)
	{
		audioSource.PlayOneShot (buttonSound);
		// The default skin 0 is always applied and stored.
		if (c == 0) {
			buySkinPanel.gameObject.SetActive (false);
			Body[currentTank].GetComponent<MeshRenderer>().material = Skins[c];
			currentSkin = c;
			dataNode.SetCurrentSkin (c);
		} else {
			// For a skin whose six hours have run out, the material is previewed and the buy panel
			// opens, but DataNode keeps its old skin. For example, a skin bought 8 hours ago only
			// previews, while one bought 2 hours ago is stored at once.
			DateTime boughtDate = System.DateTime.FromBinary (dataNode.GetSkin (c));
			TimeSpan difference = System.DateTime.Now.Subtract (boughtDate);
			double totalHours = difference.TotalHours;
			if (totalHours > 6) {
				Body [currentTank].GetComponent<MeshRenderer> ().material = Skins [c];
				buySkinPanel.gameObject.SetActive (true);
				buySkinPanel.GetComponent<BuySkin> ().ConfigureSkin (c);
				currentSkin = c;
			} else {
				buySkinPanel.gameObject.SetActive (false);
				Body [currentTank].GetComponent<MeshRenderer> ().material = Skins [c];
				currentSkin = c;
				dataNode.SetCurrentSkin (c);
			}
		}
		dataNode.SaveData ();
	}
	public void SetEmblem(int e)
	{
		audioSource.PlayOneShot (buttonSound);
		// An emblem that is not owned is not previewed: the material stays as it was and only the
		// buy panel opens.
		if (dataNode.GetEmblem (e) == 1) {
			buyEmblemPanel.gameObject.SetActive (false);
			Emblem[currentTank].GetComponent<MeshRenderer> ().material = Emblems [e];
			currentEmblem = e;
			dataNode.SetCurrentEmblem (e);
		} else {
			buyEmblemPanel.gameObject.SetActive (true);
			buyEmblemPanel.GetComponent<BuyEmblem> ().ConfigureEmblem (e);
		}
		dataNode.SaveData ();
	}
	/// <summary>
	/// Boosts have no ownership check, so every click opens the buy panel for b, and nothing is
	/// saved.
	/// </summary>
	public void SetBoost(int b)
	{
		audioSource.PlayOneShot (buttonSound);
		buyBoostPanel.gameObject.SetActive (true);
		buyBoostPanel.GetComponent<BuyBoost> ().ConfigureBoost (b);
	}
	public void SetPerk(int p)
	{
		audioSource.PlayOneShot (buttonSound);
		// Uses the same six-hour rule as skins, but with no free index 0 and no visual preview. An
		// expired perk opens the buy panel and leaves currentPerk unchanged.
		DateTime boughtDate = System.DateTime.FromBinary (dataNode.GetPerk (p));
		TimeSpan difference = System.DateTime.Now.Subtract (boughtDate);
		double totalHours = difference.TotalHours;
		if (totalHours > 6) {
			buyPerkPanel.gameObject.SetActive (true);
			buyPerkPanel.GetComponent<BuyPerk> ().ConfigurePerk (p);
		} else {
			buyPerkPanel.gameObject.SetActive (false);
			currentPerk = p;
			dataNode.SetCurrentPerk (p);
		}
		dataNode.SaveData ();
	}

	/// <summary>
	/// Restores only the material of the stored skin. The currentSkin field keeps the previewed
	/// value.
	/// </summary>
	public void ChangeBackSkin()
	{
		if (currentSkin != dataNode.GetCurrentSkin ()) {
			Body [currentTank].GetComponent<MeshRenderer> ().material = Skins [dataNode.GetCurrentSkin ()];
		}
	}
	public void ChangeBackTank()
	{
		// Re-activates the stored tank and syncs currentTank to it. Skin and emblem materials are
		// not touched.
		if (currentTank != dataNode.GetCurrentTank ()) {
			for (int i = 0; i < Tanks.Length; i++) {
				if (i == dataNode.GetCurrentTank ()) {
					Tanks [i].SetActive (true);
					currentTank = i;
				} else {
					Tanks [i].SetActive (false);
				}
			}
		}
	}
}
