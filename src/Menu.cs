using UnityEngine;
using UnityEngine.UI;

public class Menu : Photon.MonoBehaviour {
	//Version number
	private const string version = "v1.0";

	//DataNode and in-game texts
	public DataNode dataNode;
	public Text playerCountText;
	//All the main panels and titlescreen setup
	public RectTransform mainPanel, loginPanel, registerPanel, customizePanel, storagePanel, boostPanel, skinPanel, emblemPanel, perkPanel, settingsPanel, iapPanel, battlePanel;
	public RectTransform buyStoragePanel, buyBoostPanel, buySkinPanel, buyPerkPanel, buyEmblemPanel;
	public GameObject titleScreen;
	private float titleTimer = 0;

	//Back button
	public Button backButton;
	public delegate void BackButtonDelegate();
	public BackButtonDelegate backDelegate;

	//Panels and in game texts
	public RectTransform currentPanel;
	public Text moneyText;
	public Text infoText;
	private Terrain terrain;

	//Platform for camera
	public GameObject camera;
	public GameObject mainCamera;
	//Sounds
	public AudioClip buttonSound;
	private AudioSource audioSource;

	void Awake () {
		//Connecting to photon.
		if(!PhotonNetwork.connected) {
			PhotonNetwork.ConnectUsingSettings(version);
		}
		//Setup stuff on start.

		//Getting audiosource
		audioSource = this.gameObject.GetComponent<AudioSource>();
		//Sets back button delegate
		backDelegate = SimpleBack;
		//Sets screen sleep timeout and frame rate to prevent mobile issuse.
		Screen.sleepTimeout = -1;
		Application.targetFrameRate = 30;

		//Moves into the customization panel as default.
		currentPanel = customizePanel;

		//Finding the data node (singleton)
		dataNode = GameObject.FindGameObjectWithTag("dataNode").GetComponent<DataNode>();

		//Setting up the fog distance based on the last fog saved.
		terrain = GameObject.Find("Terrain").GetComponent<Terrain>();
		// Only values from 150 to 1000 count as a saved fog distance. A saved 400 gives fog from 300
		// to 350; an unset key or a value outside the range uses the farthest, 1000.
		if(PlayerPrefs.GetFloat("Fog Distance") >= 150 && PlayerPrefs.GetFloat("Fog Distance") <= 1000) {
			RenderSettings.fogEndDistance = PlayerPrefs.GetFloat("Fog Distance")-50;
			RenderSettings.fogStartDistance = PlayerPrefs.GetFloat("Fog Distance")-100;
		}
		else {
			RenderSettings.fogEndDistance = 1000-50;
			RenderSettings.fogStartDistance = 1000-100;
		}
		//Setting the anti-aliasing and graphics quality.
		QualitySettings.antiAliasing = PlayerPrefs.GetInt("Anti Aliasing");
		// Both settings read PlayerPrefs with a default of 0, so a fresh install starts at the
		// lowest quality level.
		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Graphics"));

		//Setting up the grass foilage depending on quality level.
		//This process is quite intensive and will increase with more foliage so we must be careful.
		//This is needed for mobile as the grass uses a large amount of draw calls and will lag with high detail levels.
		if(QualitySettings.GetQualityLevel() == 0) {
			// Levels 1 and 3 match no branch below and keep whatever detail settings the terrain
			// already has.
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

		//Setting the starting panel and back button.
		ChangeTo(customizePanel);
	}

	/// <summary>
	/// Start, OnApplicationPause, OnApplicationQuit and OnJoinedLobby are empty, so Unity and
	/// Photon calls to them do nothing.
	/// </summary>
	void Start () {
	}

	void Update () {
		//Update the player count.
		playerCountText.text = "" + (PhotonNetwork.countOfPlayers);

		//Controlling the title screen's animation.
		titleTimer += Time.deltaTime;
		// The title screen hides once 3 seconds have passed after this component starts, whatever
		// panel is showing.
		if(titleTimer > 3) {
			titleScreen.SetActive(false);
		}
	}
	
	//Changing the main panel between screens.
	public void ChangeTo(RectTransform newPanel) {
		//Playing a sound effect.
		if(currentPanel != newPanel && audioSource && buttonSound) {
			// The sound plays only on a real panel change, and only when both the source and the
			// clip are set.
			audioSource.PlayOneShot(buttonSound);
		}
		//Hiding the current panel
		if(currentPanel != null) {
			//Changing back the skin in the customization panel to its original skin.
			if(newPanel == customizePanel && currentPanel == skinPanel) {
				// Leaving the skin or storage panel for customization restores the previewed skin
				// or tank, so a look the player only previewed is not kept.
				customizePanel.GetComponent<TankCustomization>().ChangeBackSkin();
			}

			//Changing back the tank in the customization panel to its original tank.
			if(newPanel == customizePanel && currentPanel == storagePanel) {
				customizePanel.GetComponent<TankCustomization>().ChangeBackTank();
			}

			//Hiding the current panel unless it is the main or customization panel.
			if(currentPanel != mainPanel && currentPanel != customizePanel) {
				currentPanel.gameObject.SetActive(false);
			}

			//Hiding the customization panel when moving into the settings panel.
			if(newPanel == settingsPanel && currentPanel == customizePanel) {
				currentPanel.gameObject.SetActive(false);
			}
			//Doing the same as the above for the IAP panel.
			if(newPanel == iapPanel && currentPanel == customizePanel) {
				currentPanel.gameObject.SetActive(false);
			}
			//If the new panel is the IAP from another panel, it hides the current panel and the customize panel.
			if(newPanel == iapPanel && currentPanel != customizePanel) {
				currentPanel.gameObject.SetActive(false);
				customizePanel.gameObject.SetActive(false);
			}
			//Doing the same as the above but with the settings panel.
			if(newPanel == settingsPanel && currentPanel != customizePanel) {
				currentPanel.gameObject.SetActive(false);
				customizePanel.gameObject.SetActive(false);
			}

			//If the new panel is the customize or main menu it will disable all buy panels.
			if(newPanel == customizePanel || newPanel == mainPanel) {
				buyBoostPanel.gameObject.SetActive(false);
				buySkinPanel.gameObject.SetActive(false);
				buyEmblemPanel.gameObject.SetActive(false);
				buyStoragePanel.gameObject.SetActive(false);
				buyPerkPanel.gameObject.SetActive(false);
			}
		}
		//If there's a new panel, it will activate it.
		if(newPanel != null) {
			newPanel.gameObject.SetActive(true);
		}

		//Setting the current panel to the new panel.
		currentPanel = newPanel;

		//Disables or enables the back button depending on wether it was in the customization or not
		if(currentPanel != customizePanel) {
			backButton.gameObject.SetActive(true);
		}
		else {
			backButton.gameObject.SetActive(false);
		}

		//Disables the 3d scroll camera in settings or iap, this is because those screens pop up over the scene.
		if(currentPanel == settingsPanel || currentPanel == iapPanel) {
			// CameraControl is asked through ControlCheck to stop scroll input while settings or
			// IAP covers the scene, so drags do not move the camera behind it.
			camera.GetComponent<CameraControl>().ControlCheck(false);
		}
		//Enabling the camera control again when leaving settings or iap.
		else {
			camera.GetComponent<CameraControl>().ControlCheck(true);
		}
		
	}

	//Function to connect to leaderboard
	public void LeaderBoard() {
		dataNode.ShowLeaderBoard();
	}

	//Function to connect to achievements
	public void AchievementsBoard() {
		dataNode.ShowAchievments();
	}

	//Function to connect to quests
	public void QuestsBoard() {
		dataNode.ShowQuests();
	}

	//Function to connect to friends
	public void Friends() {
		dataNode.ShowFriends();
	}

	//Function to change to the battle screen.
	public void Battle() {
		// This sound plays even though ChangeTo may play the same clip again.
		audioSource.PlayOneShot(buttonSound);
		ChangeTo(battlePanel);

		//Check if there's fuel, if there is then it will save the date and load the match.
		if(dataNode.GetFuel() > 0) {
			// The fuel date is written before the scene loads. The fuel itself is taken later by
			// PUNManager once the match starts.
			dataNode.SetFuelDate(System.DateTime.Now.ToBinary());
			UnityEngine.SceneManagement.SceneManager.LoadScene("LoadMain");
		}
		//If there isn't fuel then it will bring the player to the IAP menu by default to buy fuel
		else {
			// With no fuel, the battle panel shown just above is replaced at once by the IAP
			// panel.
			ChangeTo(iapPanel);
		}
	}

	//Function so Android users can use their back button instead of the actual button
	public void GoBackButton() {
		// Calls whatever handler is assigned. Awake sets it to SimpleBack, and other code may
		// replace it.
		backDelegate();
	}

	//The delegate back button to go back to the custimization panel
	public void SimpleBack() {
		ChangeTo(customizePanel);
	}

	//The logout function that changes back to unloged in and saving.
	public void Logout() {
		// The login and register panels are hidden before the switch, so main shows as the only
		// sign-in screen.
		dataNode.SetLoggedOn(false);
		mainPanel.gameObject.SetActive(true);
		loginPanel.gameObject.SetActive(false);
		registerPanel.gameObject.SetActive(false);
		dataNode.SignOut();
		ChangeTo(mainPanel);
	}
	private void OnApplicationPause(bool paused) {
	}
	private void OnApplicationQuit() {
	}
	private void OnJoinedLobby() {
	}
}
