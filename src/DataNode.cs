using System.Globalization;
using UnityEngine;
using GameServices;

//The player's data, one per device on the "dataNode" object, kept through every scene.
public class DataNode : MonoBehaviour {
	//The game's leaderboard and achievement ids on the game services.
	public string leaderboardId;
	public string achievementId;

	//Balances and the time fuel was last used (DateTime.ToBinary).
	private int money;
	private int osleurium;
	private int fuel;
	private long fuelDate;

	//Owned tanks and emblems (1 owned, 0 not), skins and perks by the time they were bought (DateTime.ToBinary).
	private int[] tanks = new int[4];
	private long[] skins = new long[5];
	private int[] emblems = new int[4];
	private long[] perks = new long[5];

	//Upgrade level of each tank's stats: armor, speed, reload, damage (BuyBoost's order).
	private int[,] upgrades = new int[4, 4];
	private static readonly string[] statNames = { "Armor", "Speed", "Reload", "Damage" };

	//Base stats of each tank, the same the boost bars show. Tank 3 has no bars so it uses tank 0's.
	private static readonly int[,] baseStats = { { 50, 50, 50, 50 }, { 40, 65, 65, 40 }, { 60, 35, 35, 60 }, { 50, 50, 50, 50 } };

	//Current choices.
	private int currentTank;
	private int currentSkin;
	private int currentEmblem;
	private int currentPerk;

	//The player is logged on through the game services when the game starts.
	private bool loggedOn = true;
	private bool dataLoaded = false;

	void Awake () {
		DontDestroyOnLoad (gameObject);
		LoadData ();
	}

	//Loads the saved data. Each default is what a new player has: tank 0 and emblem 0, every upgrade at level 1 and 5 fuel.
	void LoadData () {
		money = PlayerPrefs.GetInt ("Money", 0);
		osleurium = PlayerPrefs.GetInt ("Osleurium", 0);
		fuel = PlayerPrefs.GetInt ("Fuel", 5);
		fuelDate = GetLong ("Fuel Date");
		for (int t = 0; t < tanks.Length; t++) {
			tanks [t] = PlayerPrefs.GetInt ("Tank" + t, t == 0 ? 1 : 0);
			for (int s = 0; s < statNames.Length; s++) {
				upgrades [t, s] = PlayerPrefs.GetInt ("Tank" + t + " " + statNames [s], 1);
			}
		}
		for (int i = 0; i < skins.Length; i++) {
			skins [i] = GetLong ("Skin" + i);
		}
		for (int i = 0; i < emblems.Length; i++) {
			emblems [i] = PlayerPrefs.GetInt ("Emblem" + i, i == 0 ? 1 : 0);
		}
		for (int i = 0; i < perks.Length; i++) {
			perks [i] = GetLong ("Perk" + i);
		}
		currentTank = PlayerPrefs.GetInt ("Current Tank", 0);
		currentSkin = PlayerPrefs.GetInt ("Current Skin", 0);
		currentEmblem = PlayerPrefs.GetInt ("Current Emblem", 0);
		currentPerk = PlayerPrefs.GetInt ("Current Perk", 0);
		dataLoaded = true;
	}

	//Writes everything to PlayerPrefs and saves them.
	public void SaveData () {
		PlayerPrefs.SetInt ("Money", money);
		PlayerPrefs.SetInt ("Osleurium", osleurium);
		PlayerPrefs.SetInt ("Fuel", fuel);
		SetLong ("Fuel Date", fuelDate);
		for (int t = 0; t < tanks.Length; t++) {
			PlayerPrefs.SetInt ("Tank" + t, tanks [t]);
			for (int s = 0; s < statNames.Length; s++) {
				PlayerPrefs.SetInt ("Tank" + t + " " + statNames [s], upgrades [t, s]);
			}
		}
		for (int i = 0; i < skins.Length; i++) {
			SetLong ("Skin" + i, skins [i]);
		}
		for (int i = 0; i < emblems.Length; i++) {
			PlayerPrefs.SetInt ("Emblem" + i, emblems [i]);
		}
		for (int i = 0; i < perks.Length; i++) {
			SetLong ("Perk" + i, perks [i]);
		}
		PlayerPrefs.SetInt ("Current Tank", currentTank);
		PlayerPrefs.SetInt ("Current Skin", currentSkin);
		PlayerPrefs.SetInt ("Current Emblem", currentEmblem);
		PlayerPrefs.SetInt ("Current Perk", currentPerk);
		PlayerPrefs.SetInt ("Logged On", loggedOn ? 1 : 0);
		PlayerPrefs.Save ();
	}

	//PlayerPrefs holds no longs, so times are kept as text.
	long GetLong (string key) {
		return long.Parse (PlayerPrefs.GetString (key, "0"), CultureInfo.InvariantCulture);
	}

	void SetLong (string key, long value) {
		PlayerPrefs.SetString (key, value.ToString (CultureInfo.InvariantCulture));
	}

	public bool DataValid () {
		return dataLoaded;
	}

	public int GetMoney () {
		return money;
	}

	public void SetMoney (int m) {
		money = m;
	}

	public int GetOsleurium () {
		return osleurium;
	}

	public void SetOsleurium (int o) {
		osleurium = o;
	}

	public int GetFuel () {
		return fuel;
	}

	public void SetFuel (int f) {
		fuel = f;
	}

	public void SetFuelDate (long date) {
		fuelDate = date;
	}

	public int GetTank (int t) {
		return tanks [t];
	}

	public void SetTank (int t, int owned) {
		tanks [t] = owned;
	}

	public long GetSkin (int s) {
		return skins [s];
	}

	public void SetSkin (int s, long boughtDate) {
		skins [s] = boughtDate;
	}

	public int GetEmblem (int e) {
		return emblems [e];
	}

	public void SetEmblem (int e, int owned) {
		emblems [e] = owned;
	}

	public long GetPerk (int p) {
		return perks [p];
	}

	public void SetPerk (int p, long boughtDate) {
		perks [p] = boughtDate;
	}

	public int GetUpgrade (int tank, int stat) {
		return upgrades [tank, stat];
	}

	public void SetUpgrade (int tank, int stat, int level) {
		upgrades [tank, stat] = level;
	}

	public int GetCurrentTank () {
		return currentTank;
	}

	public void SetCurrentTank (int t) {
		currentTank = t;
	}

	public int GetCurrentSkin () {
		return currentSkin;
	}

	public void SetCurrentSkin (int s) {
		currentSkin = s;
	}

	public int GetCurrentEmblem () {
		return currentEmblem;
	}

	public void SetCurrentEmblem (int e) {
		currentEmblem = e;
	}

	public int GetCurrentPerk () {
		return currentPerk;
	}

	public void SetCurrentPerk (int p) {
		currentPerk = p;
	}

	//The current tank's stats for Tank.Start. Each stat is its base plus its upgrade level, as the boost bars show, then:
	//health = 2 * armor, damage a hit = damage / 2, move force = 20 * speed (newtons on the 100 kg tank),
	//seconds between shots = 100 / reload.
	public float GetMaxHealth () {
		return 2f * GetStat (0);
	}

	public float GetMoveSpeed () {
		return 20f * GetStat (1);
	}

	public float GetMissleTime () {
		return 100f / GetStat (2);
	}

	public float GetDamage () {
		return GetStat (3) / 2f;
	}

	float GetStat (int stat) {
		return baseStats [currentTank, stat] + upgrades [currentTank, stat];
	}

	//Account, through the game services.
	public string GetUsername () {
		return Games.UserName;
	}

	public void SetLoggedOn (bool logged) {
		loggedOn = logged;
	}

	public void SignOut () {
		Games.SignOut ();
	}

	//Leaderboard, achievements, quests and friends, through the game services.
	public void AddScoretoLeaderboard (int score) {
		Games.ReportScore (leaderboardId, score);
	}

	public void UnlockAchievement () {
		Games.UnlockAchievement (achievementId);
	}

	public void ShowLeaderBoard () {
		Games.ShowLeaderboard (leaderboardId);
	}

	public void ShowAchievments () {
		Games.ShowAchievements ();
	}

	public void ShowQuests () {
		Games.ShowQuests ();
	}

	public void ShowFriends () {
		Games.ShowFriends ();
	}
}
