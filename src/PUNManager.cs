using UnityEngine;
using UnityEngine.UI;

public class PUNManager : Photon.MonoBehaviour {
	//The version number of the game.
	private const string version = "v1.0";
    public string roomName;
    public byte maxPlayers;

	//The tank name set in the inspector, deprecated as the users tank is set through datanode in tankcustomization.
    public string tankName = "Tank";

	//The username and starting game time.
    public string userName;
    public float currentTime;

	//DataNode singleton.
	private DataNode dataNode;

	//All spawnpoints and tanks are put into arrays later on
    public GameObject[] spawnPoints = {};
    public GameObject[] Tanks = {};

	//The main menu camera of the scene to disable before starting the game.
	private GameObject mainCamera;

    public float lastTime;

	//Checking if the client is respawning.
    private bool respawn;
    /// <summary>
    /// Starts at 15 and is reset to 15 after each respawn. The "Spawning in 10" text set in Awake
    /// is replaced as soon as the countdown runs.
    /// </summary>
    private float respawnTimer = 15;
	//All the respawn buttons and text
	private GameObject respawnText;
	private GameObject respawnOsleriumButton;
	private GameObject respawnAdButton;
	//A check for seeing if the respawn ad button has been pressed
	private bool respawnAdButtonPressed;

	//Checking if the game is over and a small timer to let the player log the results.
    private bool gameOver;
    private float gameOverTimer;
    private bool gameOverSent;
    private bool tankCreated;

	//Check if the game has started.
    private bool matchStarted;

	//Controlling the lighting and skybox in this scene.
    private int lightAngle;
    private GameObject light;
	private adManager adManager;
	private Terrain terrain;

	//Arrays of alpha and omega player score
    public Text[] alphaPanelNameText = {};
    public Text[] omegaPanelNameText = {};
    public Text[] alphaPanelScoreText = {};
    public Text[] omegaPanelScoreText = {};

	//Checking if the tanks have already been found - deprecated due to multiple checks.
    private bool tanksFound;

	//Migrate over score from datanode.
    private int money;
    public int currentMoney;

	//Migrate over osleurium from datanode.
    private int osleurium;
    public int currentOsleurium;

	//Moneyset = if the datanode has instatiated, moneychecked checks if the datanode displayed score so we don't get an infinite score. 
    private bool moneySent;
    private bool moneySet;
    private bool moneyChecked;
    private bool dataSet;
    private bool dataGot;
    private int checkMoneyTries;
	
	//Saves ad state to not disable the ad button
    private bool noAds;

	//Checks if the fuel has been taken for the match
    private int fuel;
    private bool fuelTaken;

	//Check the players stats
    public int totalKills;
    public int killStreak;
    public int currentAlphaPlayers;
    public int currentOmegaPlayers;

	//The big title of the scorepanel.
    public Text alphaTitleText;
    public Text omegaTitleText;

	//Multiple score counters
    private int totalAlphaScore;
    private int totalOmegaScore;
    private int tempAlphaScore;
    private int tempOmegaScore;
    private int tempTotalAlphaScore;
    private int tempTotalOmegaScore;
    private int tempAlphaCounter;
    private int tempOmegaCounter;

	//Deprecated due to migration over to main score panel.
    private Text timeText;

	//Backup to return the time if there is a mishap.
    private bool recievedTeam;

	//The info text variables for in game text clues.
    private string infoText;
    private float infoTextTimer;
    private GameObject[] Cameras = {};

	void Awake () {
		//Finding the dataNode
        dataNode = GameObject.FindGameObjectWithTag("dataNode").GetComponent<DataNode>();
        PhotonNetwork.player.NickName = dataNode.GetUsername();

		//Finding the tanks, spawnpoints and cameras.
        Tanks = GameObject.FindGameObjectsWithTag("Player");
		spawnPoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
		Cameras = GameObject.FindGameObjectsWithTag("Camera");
		mainCamera = GameObject.FindWithTag("MainCamera");

		//Finding respawntext and deactivating the buttons.
        respawnText = transform.Find("Canvas/TopPanel/respawnText").gameObject;
        // Finding children by path ties this script to the Canvas layout, so renaming a child
        // breaks Awake.
        respawnText.GetComponent<Text>().text = "Spawning in 10";
        respawnText.SetActive(false);
		respawnOsleriumButton = transform.Find("Canvas/respawnOsleriumButton").gameObject;
		respawnOsleriumButton.SetActive(false);
		respawnAdButton = transform.Find("Canvas/respawnAdButton").gameObject;
		respawnAdButton.SetActive(false);

		//Finding the texts
        timeText = transform.Find("Canvas/TopPanel/timeText").GetComponent<Text>();
		alphaTitleText = transform.Find("Canvas/ScorePanel/AlphaPanel/Title").GetComponent<Text>();
		omegaTitleText = transform.Find("Canvas/ScorePanel/OmegaPanel/Title").GetComponent<Text>();

		//Finding the spawnpoints.
        spawnPoints = GameObject.FindGameObjectsWithTag("Spawnpoint");

		//Getting the adManager to respawn ad text.
		adManager = GameObject.Find("adManager").GetComponent<adManager>();
		terrain = GameObject.Find("Terrain").GetComponent<Terrain>();

		//Setting screen sleeptimeout to prevent the device hibernating and frame rate to prevent mobile lag.
		Screen.sleepTimeout = -1;
		Application.targetFrameRate = 30;

		//Setting up the current time if it lags.
		lastTime = currentTime;
		
		//Setting all the text objects for score.
		for(int i = 0; i < 5; i++) {
			alphaPanelNameText[i] = transform.Find("Canvas/ScorePanel/AlphaPanel/Slot" + i + "/playerText").GetComponent<Text>();
		}
		for(int i = 0; i < 5; i++) {
			omegaPanelNameText[i] = transform.Find("Canvas/ScorePanel/OmegaPanel/Slot" + i + "/playerText").GetComponent<Text>();
		}
		for(int i = 0; i < 5; i++) {
			alphaPanelScoreText[i] = transform.Find("Canvas/ScorePanel/AlphaPanel/Slot" + i + "/scoreText").GetComponent<Text>();
		}
		for(int i = 0; i < 5; i++) {
			omegaPanelScoreText[i] = transform.Find("Canvas/ScorePanel/OmegaPanel/Slot" + i + "/scoreText").GetComponent<Text>();
		}
		//Setting the graphics quality and grass levels (load from data and menu)
		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Graphics", 0));

		//Setting up the grass in multiple graphics quality to ensure mobile runs smoothly.
		//Note, grass positioning cannot be changed during runtime so it stays that way.
		//More grass => More lag.
		if(QualitySettings.GetQualityLevel() == 0) {
			terrain.detailObjectDistance = 0;
			terrain.detailObjectDensity = 0;
		}
		else if(QualitySettings.GetQualityLevel() == 2 || QualitySettings.GetQualityLevel() == 4) {
			terrain.detailObjectDistance = 40;
			terrain.detailObjectDensity = 0.5f;
		}
		else if(QualitySettings.GetQualityLevel() == 5) {
			terrain.detailObjectDistance = 80;
			terrain.detailObjectDensity = 1;
		}
	}
	void Start () {
		//Connecting to a photon room.
		RoomOptions roomOptions = new RoomOptions() {IsVisible = true, MaxPlayers = maxPlayers};
		PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
	}

	void Update () {
		//Checking for fuel once in a game.
		if(!fuelTaken && matchStarted) {
			// Fuel is taken only once per match, and only after a second player joins. A player
			// alone in the room spends no fuel.
			dataNode.SetFuel(dataNode.GetFuel()-1);
			fuelTaken = true;
		}

		//Saving data to datanode to migrate it throughout the game when the match is over after a 10 second timer.
		if(gameOver) {
			gameOverTimer += Time.deltaTime;
			// Rewards are saved 10 seconds after GameOver. The match score is added to money and
			// sent to the leaderboard before it is reset to 0.
			if(gameOverTimer > 10) {
				dataNode.SetMoney(dataNode.GetMoney() + currentMoney + ScoreExtensions.GetScore(PhotonNetwork.player));
				dataNode.SetOsleurium(dataNode.GetOsleurium() + currentOsleurium);
				dataNode.SetFuelDate(System.DateTime.Now.ToBinary());
				dataNode.AddScoretoLeaderboard(ScoreExtensions.GetScore(PhotonNetwork.player));
				CheckAchievements(true);
				ScoreExtensions.SetScore(PhotonNetwork.player,0);
			    PhotonNetwork.LeaveRoom();
				totalAlphaScore = 0;
				totalOmegaScore = 0;
				totalKills = 0;
				killStreak = 0;
				dataNode.SaveData();
				// The ad is owed when the player used the ad respawn. It is shown on exit instead
				// of in the middle of the match.
				if(respawnAdButtonPressed) {
					adManager.ShowVideoAd();
				}
				UnityEngine.SceneManagement.SceneManager.LoadScene("LoadMenu");
			}
		}

		//If the master client (server), it will send the time to all the clients and keep count. This is for client sync.
		if(PhotonNetwork.isMasterClient) {
			//Starting the match once a client has joined.
			if(PhotonNetwork.playerList.Length > 1) {
				matchStarted = true;
			}

			//Counting time until the match is started.
			if(matchStarted) {
				currentTime -= Time.deltaTime;
			}

			//Just a lag backup to sync time again across all clients.
			if(lastTime - currentTime > 10) {
				photonView.RPC("RecieveTime", PhotonTargets.Others, currentTime);
				lastTime = currentTime;
			}

			//Creates the gameover variables if the game reaches to 0.
			if(currentTime <= 0) {
				if(!gameOverSent) {
					// gameOverSent stops GameOver from being sent more than once while the time
					// stays at 0.
					photonView.RPC("GameOver", PhotonTargets.All);
					gameOverSent = true;
				}
				currentTime = 0;
			}
		}
		//If the client isn't the master, it will countdown without the master telling it.
		else {
			currentTime -= Time.deltaTime;
			if(currentTime <= 0) {
				currentTime = 0;
			}
			if(PhotonNetwork.playerList.Length > 1) {
				matchStarted = true;
			}
		}

		//Displaying the time
		timeText.text = Mathf.Floor(currentTime/60) + ":" + Mathf.Floor(currentTime%60).ToString("00");

		//Counting 15 seconds to respawn.
		if(respawn) {
			//Desplays the time to respawn
			respawnTimer -= Time.deltaTime;
			respawnText.GetComponent<Text>().text = "Spawning in " + (int)respawnTimer;
			if(respawnTimer <= 0) {
				//Reset the timer
				respawnTimer = 15;

				//Disable respawning
				respawn = false;
				respawnText.SetActive(false);
				respawnOsleriumButton.SetActive(false);
				respawnAdButton.SetActive(false);

				//Clears the tankCreated variable, we can create it again and go to a spawnpoint.
				tankCreated = false;

				//Checks a spawnpoint and if one creates the clients tank by photon.
				for(int i = 0; i < spawnPoints.Length; i++) {
					// A tank spawns only while more than 10 seconds are left. Otherwise the player
					// stays dead until the match ends.
					if(!spawnPoints[i].GetComponent<SpawnPoint>().CheckCollision() && !tankCreated && currentTime > 10) {
						PhotonNetwork.Instantiate("Tank" + dataNode.GetCurrentTank(), spawnPoints[i].transform.position, spawnPoints[i].transform.rotation, 0);
						mainCamera.GetComponent<Camera>().enabled = false;
						mainCamera.GetComponent<AudioListener>().enabled = false;
						tankCreated = true;
					}
				}
				//Backup to just respawn at a spawnpoint if nothing else is open.
				if(!tankCreated && currentTime > 10) {
					PhotonNetwork.Instantiate("Tank" + dataNode.GetCurrentTank(), spawnPoints[0].transform.position, spawnPoints[0].transform.rotation, 0);
					mainCamera.GetComponent<Camera>().enabled = false;
					mainCamera.GetComponent<AudioListener>().enabled = false;
					tankCreated = true;
				}
			}
		}
		//This is how score stats are loaded into the Score Panel, we use temp values to monitor score values in real time.
		tempAlphaScore = 0;
		tempOmegaScore = 0;
		//Listing through all clients and compare their teams to what team slot they are in. Adding the scores into temp where needed.
		for(int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			if(PhotonNetwork.playerList[i].GetTeam() == PunTeams.Team.red) {
				alphaPanelNameText[tempAlphaCounter].text = PhotonNetwork.playerList[i].NickName;
				alphaPanelScoreText[tempAlphaCounter].text = ScoreExtensions.GetScore(PhotonNetwork.playerList[i]).ToString();
				tempAlphaCounter++;
				tempAlphaScore += ScoreExtensions.GetScore(PhotonNetwork.playerList[i]);
			}
			else if(PhotonNetwork.playerList[i].GetTeam() == PunTeams.Team.blue) {
				omegaPanelNameText[tempOmegaCounter].text = PhotonNetwork.playerList[i].NickName;
				omegaPanelScoreText[tempOmegaCounter].text = ScoreExtensions.GetScore(PhotonNetwork.playerList[i]).ToString();
				tempOmegaCounter++;
				tempOmegaScore += ScoreExtensions.GetScore(PhotonNetwork.playerList[i]);
			}
		}
		//Checks if the score has increased (Temp score of when a client leaves won't satisfy this and total score was just in case that had happend and it took me a day and half to figure out
		//so I'm just leaving it in). Total score is sent through to Panel.
		if(tempAlphaScore >= tempTotalAlphaScore) {
			totalAlphaScore += (tempAlphaScore - tempTotalAlphaScore);
			tempTotalAlphaScore = tempAlphaScore;
		}
		else {
			tempTotalAlphaScore = tempAlphaScore;
		}
		if(tempOmegaScore >= tempTotalOmegaScore) {
			totalOmegaScore += (tempOmegaScore - tempTotalOmegaScore);
			tempTotalOmegaScore = tempOmegaScore;
		}
		else {
			tempTotalOmegaScore = tempOmegaScore;
		}

		//Send the score total through to the panels.
		alphaTitleText.text = "Alpha: " + totalAlphaScore;
		omegaTitleText.text = "Omega: " + totalOmegaScore;

		//Sets others as '-' rather than an empty object to keep the game looking neat.
		for(int i = currentAlphaPlayers; i < 5; i++) {
			alphaPanelNameText[i].text = "-";
			alphaPanelScoreText[i].text = "-";
		}
		for(int i = currentOmegaPlayers; i < 5; i++) {
			omegaPanelNameText[i].text = "-";
			omegaPanelScoreText[i].text = "-";
		}
		//Resets temp counter
		tempAlphaCounter = 0;
		tempOmegaCounter = 0;

		//In game text that tells the players who has killed who.
		if(infoTextTimer > 0) {
			infoTextTimer -= Time.deltaTime;
		}
		else {
			infoText = string.Empty;
		}
	}
	//When a player joins the room, it sends an RPC to the host to share the deets.
	void OnJoinedRoom () {
		// Team choice is made only on the master. Each client asks it after joining, including the
		// master itself.
		photonView.RPC("Client_PlayerJoined", PhotonTargets.MasterClient, PhotonNetwork.player);
	}

	void OnPhotonCreateRoomFailed() {
	}

	//When the tank is killed, allows the tank to respawn.
	public void Respawn () {
		if(currentTime > 0) {
			respawn = true;
			respawnText.SetActive(true);
			//Checks if the player has enough osleurium to disable and enable the respawn button.
			if(dataNode.GetOsleurium() + currentOsleurium > 0) {
				respawnOsleriumButton.SetActive(true);
			}
			else {
				respawnOsleriumButton.SetActive(false);
			}
			//Checks if the ad respawn button has been pressed, if not it will enable it, if so then it will not.
			if(!respawnAdButtonPressed) {
				if(!respawnAdButton.GetActive()) {
					respawnAdButton.SetActive(true);
				}
			}
		}
		// This runs even when the time is up, and it resets the kill streak.
		CheckAchievements(true);
	}

	//Syncronising the time and score when a client joins the game to all clients.
	void OnPhotonPlayerConnected(PhotonPlayer player) {
		Tanks = GameObject.FindGameObjectsWithTag("Player");
		if(PhotonNetwork.isMasterClient) {
			// Sent only to the player who joined, so a late joiner starts with the master's
			// current time and scores.
			photonView.RPC("RecieveTime", player, currentTime);
			photonView.RPC("RecieveScore", player, totalAlphaScore, totalOmegaScore);			
		}
	}

	//On one of the clients leaving the game.
	void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		PhotonNetwork.RemoveRPCs(player);
		PhotonNetwork.DestroyPlayerObjects(player);

		// Any player not on the red team is counted as Omega, including one who never got a team.
		if(player.GetTeam() == PunTeams.Team.red) {
			currentAlphaPlayers--;
		}
		else {
			currentOmegaPlayers--;
		}
	}

	//OnClientJoin RPC
	[PunRPC]
	public void Client_PlayerJoined(PhotonPlayer player) {
		Tanks = GameObject.FindGameObjectsWithTag("Player");
		//Allocates the player into a team depending on the amount of players in each team.
		if(currentAlphaPlayers <= currentOmegaPlayers) {
			currentAlphaPlayers++;
			photonView.RPC("AddPlayer", PhotonTargets.All, currentAlphaPlayers, currentOmegaPlayers, player, PunTeams.Team.red);
		}
		else {
			currentOmegaPlayers++;
			photonView.RPC("AddPlayer", PhotonTargets.All, currentAlphaPlayers, currentOmegaPlayers, player, PunTeams.Team.blue);
		}
	}

	//OnClientJoin RPC2
	[PunRPC]
	public void AddPlayer (int alpha, int omega, PhotonPlayer player, PunTeams.Team team) {
		//Adds the players to a team based on how many are in each team
		currentAlphaPlayers = alpha;
		currentOmegaPlayers = omega;

		//Tells the client to start creating the tank based on team.
		if(PhotonNetwork.isMasterClient) {
			// Only the master tells the new player its team, so CreatePlayer runs once even though
			// AddPlayer runs on every client. The master also sets the team at once, so a player who
			// leaves before CreatePlayer arrives is taken from the team that counted them.
			player.SetTeam(team);
			photonView.RPC("CreatePlayer", player, team);
		}
	}

	//The client will start creating the tank after its told what team its on.
	[PunRPC]
	public void CreatePlayer (PunTeams.Team Team) {
		//Sets its own players photon team slot to being what its been told so it knows which one it is.
		PhotonNetwork.player.SetTeam(Team);

		//Creates the player based on what spawnpoint is open.
		for(int i = 0; i < spawnPoints.Length; i++) {
			if(!spawnPoints[i].GetComponent<SpawnPoint>().CheckCollision() && !tankCreated) {
				PhotonNetwork.Instantiate("Tank" + dataNode.GetCurrentTank(), spawnPoints[i].transform.position, spawnPoints[i].transform.rotation, 0);
				mainCamera.GetComponent<Camera>().enabled = false;
				mainCamera.GetComponent<AudioListener>().enabled = false;
				tankCreated = true;

				//Sets the tanks to the new tank
				Tanks = GameObject.FindGameObjectsWithTag("Player");
			}
		}
	}

	//Sets time
	[PunRPC]
	public void RecieveTime(float Time) {
		currentTime = Time;
	}

	//Sets score to the new values.
	[PunRPC]
	public void RecieveScore(int alpha, int omega) {
		totalAlphaScore = alpha;
		totalOmegaScore = omega;
	}

	//Once the game has ended, it makes the clients camera an ariel camera rather than its tank and deletes all tanks.
	[PunRPC]
	public void GameOver () {
		respawnText.SetActive(false);
		respawnOsleriumButton.SetActive(false);
		gameOver = true;
		//Switching back to the main camera.
		mainCamera.GetComponent<Camera>().enabled = true;
		mainCamera.GetComponent<AudioListener>().enabled = true;

		//Removing all the tanks
		Tanks = GameObject.FindGameObjectsWithTag("Player");
		for(int i = 0; i < Tanks.Length; i++) {
			// PhotonNetwork.Destroy only works on owned objects (or on the master). The plain
			// Destroy below removes the local copies that are left.
			PhotonNetwork.Destroy(Tanks[i]);
		}

		//Duplicate by non photon to ensure nothing is left.
		Tanks = GameObject.FindGameObjectsWithTag("Player");
		for(int i = 0; i < Tanks.Length; i++) {
			Destroy(Tanks[i]);
		}

		//Remove all the cameras.
		Cameras = GameObject.FindGameObjectsWithTag("Camera");
		for(int i = 0; i < Cameras.Length; i++) {
			Destroy(Cameras[i]);
		}
	}

	//Unlocking achievements
	void CheckAchievements(bool respawning) {
		dataNode.UnlockAchievement();

		if(respawning) {
			killStreak = 0;
		}
	}

	//If the player presses the power button the match forfeits.
	void OnApplicationPause(bool paused) {
		// The engine also sends this with false after startup and on resume; only going to the
		// background counts.
		if(!paused) {
			return;
		}
		// Any pause leaves the match with no rewards saved, but the fuel already taken stays
		// spent.
		ScoreExtensions.SetScore(PhotonNetwork.player,0);
		PhotonNetwork.Disconnect();
		totalAlphaScore = 0;
		totalOmegaScore = 0;
		totalKills = 0;
		killStreak = 0;
		dataNode.SaveData();
		UnityEngine.SceneManagement.SceneManager.LoadScene("LoadMenu");
	}

	void OnApplicationQuit() {
	}

	private void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		
	}

	//Sends the information about who killed who to all clients.
	[PunRPC]
	public void UpdateInfo(PhotonPlayer attacker, PhotonPlayer playerKilled) {
		infoText = attacker.NickName + " killed " + playerKilled.NickName;
		infoTextTimer = 5f;
	}

	//Displays the above info.
	public string GetInfo() {
		return infoText;
	}

	//Collects a dollar from a collectible
	public void AddMoney(int points) {
		currentMoney += points;

		CheckAchievements(false);
	}

	//Collects a osleurium from a collectible
	public void AddOsleurium() {
		currentOsleurium++;
	}

	//Respawns with an osleurium
	public void RespawnOslerium() {
		// Stored and collected osleurium are counted together, so the in-match count can go
		// negative and use up stored osleurium.
		if(dataNode.GetOsleurium() + currentOsleurium > 0) {
			currentOsleurium--;
			// Setting the timer to 0 makes the next Update respawn the player right away.
			respawnTimer = 0;
		}
	}

	//Respawns with an ad
	public void RespawnAd() {
		respawnAdButtonPressed = true;
		respawnTimer = 0;
		respawnAdButton.SetActive(false);
	}

	//Exits the game to the menu, saving the data.
	public void Exit() {
		// This does the same save as the end of the match but without the leaderboard entry or the
		// achievement check.
		dataNode.SetMoney(dataNode.GetMoney() + currentMoney + ScoreExtensions.GetScore(PhotonNetwork.player));
		dataNode.SetOsleurium(dataNode.GetOsleurium() + currentOsleurium);
		dataNode.SetFuelDate(System.DateTime.Now.ToBinary());
		ScoreExtensions.SetScore(PhotonNetwork.player,0);
	    PhotonNetwork.LeaveRoom();
		totalAlphaScore = 0;
		totalOmegaScore = 0;
		totalKills = 0;
		killStreak = 0;
		dataNode.SaveData();
		if(respawnAdButtonPressed) {
			adManager.ShowVideoAd();
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("LoadMenu");
	}

	//Returns time with an Round on it when there's a backup
	public float getTime () {
		// Rounded to whole seconds, so 9.6 returns 10.
		return Mathf.Round(currentTime);
	}

	//Gives score values to respawn tank script
    public int getAlphaScore () {
        return totalAlphaScore;
    }
    public int getOmegaScore () {
        return totalOmegaScore;
    }

	//Gives boolean if the match has started to the respawn script
    public bool GetMatchStarted () {
        return matchStarted;
    }

	//Adds a kill to the game stats
	public void AddKill () {
		killStreak += 1;
		totalKills += 1;
	}
}
