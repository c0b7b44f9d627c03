/*
 * Runs one networked hover tank, and every client holds a copy of it. The copy owned by the local
 * player (photonView.isMine) reads input, applies hover and drive forces in FixedUpdate, fires,
 * and runs the HUD. Remote copies skip all of that and only interpolate between the states that
 * OnPhotonSerializeView receives. Health is shared through the ApplyDamage RPC, which every client
 * runs, and skin and emblem indices travel by RPC. Start must resolve the child objects by name
 * before Update and FixedUpdate can use them, and CheckData then adjusts the owner's stats once
 * the server replies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

public class TankOld : Photon.MonoBehaviour
{
//Refs
	private Rigidbody rb;
	public Material[] tracks = new Material[0];
	private bool isMoving;
	private GameObject userNameText;
	private GameObject networkManager;
	/// <summary>
	/// On remote copies OnPhotonSerializeView fills these sync fields and Update lerps from start
	/// to end; on the owner's copy they are never written.
	/// </summary>
	private Vector3 syncStartPosition;
    private Vector3 syncEndPosition;
    private Quaternion syncStartRotation;
    private Quaternion syncEndRotation;
    //Necassary for smooth movement for network
    private float lastSynchronizationTime;
    /// <summary>
    /// Time between the last two received updates, which Update uses as the length of the
    /// interpolation.
    /// </summary>
    private float syncDelay;
    /// <summary>
    /// Seconds since the last update arrived; it is reset to zero on each receive.
    /// </summary>
    private float syncTime;
    /// <summary>
    /// Comma-separated fields of the server reply, read by fixed position in CheckData.
    /// </summary>
    private string[] dataReturn;

[Header("Movement:")]

	public bool isMobileGame;
	public float moveSpeed;
	public float rotationSpeed;
	public float hoverForce;
	public float hoverHeight;
	/// <summary>
	/// One ray and one hit per hover point, so hoverPoint needs at least four entries or
	/// FixedUpdate indexes past its end.
	/// </summary>
	private Ray[] hoverRay = new Ray[4];
	private RaycastHit[] hoverHit = new RaycastHit[4];
	public GameObject[] hoverPoint;
	/// <summary>
	/// Start overwrites any inspector value with a mask of every layer except Player.
	/// </summary>
	public int layerMask;
	public float trackTime;
	public float downForce;
	public GameObject hoverClip;
	private GameObject rightTrack;
	private GameObject leftTrack;
	/// <summary>
	/// Filled in Start from children named Wheel0 to Wheel2 under each track.
	/// </summary>
	private GameObject[] leftWheels = new GameObject[3];
	private GameObject[] rightWheels = new GameObject[3];
	private Animation leftTrackAnim;
	private Animation rightTrackAnim;
	private bool trackSwap;
	private float trackTimer;
	private GameObject leftParticle;
	private GameObject rightParticle;
	private GameObject Joystick;
	/// <summary>
	/// Parsed from the server reply in CheckData.
	/// </summary>
	private int speedUpgrade;

[Header("Shooting:")]

	//Prefabs
    public GameObject bulletPrefab;

    private RaycastHit hit;
    
    public float bulletForce;
    public float blowBackForce;
    
    public int maxDistance;

    private Ray ray;
    private RaycastHit aimHit;

    private GameObject crossHair;
    
    private GameObject bulletPoint;

    public int damage;
    private GameObject instance;
    /// <summary>
    /// Cooldown length in seconds; missleTimer counts up to this value and is clamped there, and
    /// Fire only works when the timer is full.
    /// </summary>
    public float missleTime;
    private float missleTimer;
    private int reloadUpgrade;
    private int damageUpgrade;

[Header("Health:")]
	public float maxHealth;
    public float health;
    private int armorUpgrade;

[Header("Network:")]

	//Player Data
    public int score;
    //PHP URL
    public string checkDataURL;
    
    //Team Info
    public PunTeams.Team team;
    
    //UI Stuff
    private GameObject canvas;
    private GameObject pauseMenu;
    private bool paused;
    private GameObject settingsMenu; 
    private bool settingsActive;

    private GameObject healthBar;
    private GameObject healthBarHUD;
    private GameObject timeTextHUD;
    private GameObject alphaScoreHUD;
    private GameObject omegaScoreHUD;

	//Mobile Buttons
	private GameObject fireButton;
	private GameObject missleBar;
    
    /// <summary>
    /// FixedUpdate samples these input axes and Update's track timer reads them.
    /// </summary>
    private float vertical;
    private float horizontal;

    //Skins
    private int currentSkin;
    /// <summary>
    /// The index that remote copies render with; only recieveSkin sets it, after a bounds check,
    /// and on the owner it mirrors currentSkin so it can be sent to others.
    /// </summary>
    private int remoteSkin;
    private int currentEmblem;
    private int remoteEmblem;

[Header("Customization:")]
    public Material[] Skins = new Material[0];
    public Material[] Emblems = new Material[0];
    
    private GameObject[] spawnPoints = new GameObject[0];


    /// <summary>
    /// Every lookup uses an exact child path, so a renamed child makes transform.Find return null
    /// and the .gameObject access throws.
    /// </summary>
    void Start()
    {
    	//Find Stuff
    	health = maxHealth;
        rb = this.gameObject.GetComponent<Rigidbody>();
        healthBar = transform.Find("healthBar").gameObject;
        bulletPoint = transform.Find("bulletPoint").gameObject;
        rightTrack = transform.Find("rightTrack").gameObject;
        leftTrack = transform.Find("leftTrack").gameObject;
        spawnPoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
        networkManager = GameObject.Find("Network Manager");
        userNameText = transform.Find("userName").gameObject;
        score = PhotonNetwork.player.GetScore();
        hoverClip = transform.Find("hoverAudio").gameObject;

        //HUD
        canvas = transform.Find("Canvas").gameObject;
        alphaScoreHUD = transform.Find("Canvas/TopPanel/alphaScore").gameObject;
        omegaScoreHUD = transform.Find("Canvas/TopPanel/omegaScore").gameObject;
        timeTextHUD = transform.Find("Canvas/TopPanel/timeText").gameObject;
        healthBarHUD = transform.Find("Canvas/TopPanel/Health/healthBar").gameObject;
        missleBar = transform.Find("Canvas/TopPanel/Missle/missleBar").gameObject;
        Joystick = transform.Find("Canvas/bottomJoystick").gameObject;
        fireButton = transform.Find("Canvas/fireButton").gameObject;
        pauseMenu = transform.Find("Canvas/PausePanel").gameObject;
        pauseMenu.SetActive(false);
        settingsMenu = transform.Find("Canvas/SettingsPanel").gameObject;
        settingsMenu.SetActive(false);
        
        //Crosshair for looking at enemy tank
        crossHair = transform.Find("crossHair").gameObject;
        crossHair.SetActive(false);
        
        leftTrackAnim = leftTrack.GetComponent<Animation>();
        rightTrackAnim = rightTrack.GetComponent<Animation>();
        
        // The timer starts full, so the first shot is available right away.
        missleTimer = missleTime;
        
        //Find all the track wheels
        for (int i = 0; i < 3; i++)
        {
            leftWheels[i] = transform.Find("leftTrack/Wheel" + i).gameObject;
            rightWheels[i] = transform.Find("rightTrack/Wheel" + i).gameObject;
        }

        // For example, if the Player layer were 8, this gives 1 << 8 = 256, and the inversion
        // below sets every other bit.
        layerMask = 1 << LayerMask.NameToLayer("Player");

        layerMask = ~layerMask;

        //Setting up for me
        if (photonView.isMine)
        {
        	//Getting player upgrades!
        	StartCoroutine("CheckData");

			currentSkin = PlayerPrefs.GetInt("Player Color");
			currentEmblem = PlayerPrefs.GetInt("Player Emblem");

			this.gameObject.name = PhotonNetwork.player.NickName;
        	userNameText.GetComponent<TextMesh>().text = PhotonNetwork.player.NickName;

        	remoteSkin = currentSkin;
        	remoteEmblem = currentEmblem;

			// Sending to All also runs the RPC on the sender; players who join later are covered
			// by OnPhotonPlayerConnected.
			photonView.RPC("recieveSkin", PhotonTargets.All, remoteSkin);
			photonView.RPC("recieveEmblem", PhotonTargets.All, remoteEmblem);

        	// The owner hides its own overhead bar and name and uses the HUD instead.
        	healthBar.SetActive(false);
        	userNameText.SetActive(false);


        }
        //Setting up for remote players
        else
        {
            // Disabling the remote cameras leaves the local tank's camera as the active object
            // that GameObject.Find("Camera") returns elsewhere.
            transform.Find("Camera").gameObject.SetActive(false);
            crossHair.SetActive(false);
            canvas.SetActive(false);

            userNameText.GetComponent<TextMesh>().text = photonView.owner.NickName;
            this.gameObject.name = photonView.owner.NickName;
        }

        //Swapping names red if enemy team
        if (photonView.owner.GetTeam() != PhotonNetwork.player.GetTeam())
        {
            userNameText.GetComponent<TextMesh>().color = Color.red;
        }

        //Synching teams
        team = photonView.owner.GetTeam();
    }

    /// <summary>
    /// Runs on every copy; remote copies interpolate and return early, so aiming, the cooldown and
    /// the HUD only run for the owner.
    /// </summary>
    void Update()
    {
    	//Calling functions
        Health();
		SyncSkin();
		SyncEmblem();

        //Billboard for name
        if (GameObject.Find("Camera") != null)
        {
            userNameText.transform.LookAt(GameObject.Find("Camera").transform);
        }
		
		//Checking if moving for some sounds
        if (syncStartPosition != syncEndPosition)
        {
            isMoving = true;
        }

        else
        {
            isMoving = false;
        }

		//Remote position update
        if (!photonView.isMine)
        {
            syncTime += Time.deltaTime;
            // For example, with updates 0.1 s apart, 0.05 s after one arrives t is 0.5 and the
            // tank sits midway; Lerp clamps t at 1, so the tank then holds the end pose until the
            // next update.
            rb.position = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
            rb.rotation = Quaternion.Lerp(syncStartRotation, syncEndRotation, syncTime / syncDelay);
            
            //Dumb sound function to stop sound working when second player joins
            if (isMoving)
            {
                // Pitch climbs 0.01 per frame while moving, to just above 1.4, and falls 0.03 per
                // frame while still, to just below 0.7.
                if (hoverClip.GetComponent<AudioSource>().pitch <= 1.4f)
                {
                    hoverClip.GetComponent<AudioSource>().pitch += 0.01f;
                }
            }

            else
            {
                if (hoverClip.GetComponent<AudioSource>().pitch >= 0.7f)
                {
                    hoverClip.GetComponent<AudioSource>().pitch -= 0.03f;
                }
            }
            return;
        }
       
       //Player input for PC 
		if (Input.GetButtonDown("Fire1") && !isMobileGame)
		{
			// The blowback is applied on every press, whether or not Fire had a ready shot.
			Fire();
			//Blowback function
            rb.AddForce(-gameObject.transform.forward * blowBackForce * Time.deltaTime);
		}
       
       //Track Turning timer
        if (Mathf.Abs(horizontal) >= Mathf.Abs(vertical))
        {
            // The timer grows by the larger input axis, so full stick in either direction advances
            // it at one second per second.
            trackTimer += Time.deltaTime * Mathf.Abs(horizontal);
        }
        else
        {
            trackTimer += Time.deltaTime * Mathf.Abs(vertical);
        }
        
        //CrossHair Aiming:
        Physics.Raycast(bulletPoint.transform.position, bulletPoint.transform.forward, out aimHit, maxDistance);

        if (aimHit.collider != null)
        {
            if (aimHit.collider.tag == "Player")
            {
                crossHair.SetActive(true);
                crossHair.transform.position = aimHit.point;
                // Scale grows with distance to keep the crosshair readable, e.g. a hit 30 units
                // away gives 0.01 * 30 + 0.2 = 0.5 on each axis.
                crossHair.transform.localScale = new Vector3(0.01f * Vector3.Distance(bulletPoint.transform.position, aimHit.point) + 0.2f, 0.01f * Vector3.Distance(bulletPoint.transform.position, aimHit.point) + 0.2f, 0.01f * Vector3.Distance(bulletPoint.transform.position, aimHit.point) + 0.2f);
                crossHair.transform.LookAt(GameObject.Find("Camera").transform);
            }

            else
            {
                crossHair.SetActive(false);
            }
        }

        else
        {
            crossHair.SetActive(false);
        }

        //missle timer for both HUD and missle cooldown
        missleTimer += Time.deltaTime;
        // For example, with missleTime 3 the timer stops at 3 however long the player waits, so
        // the bar shows exactly full.
        if (missleTimer > missleTime)
        {
            missleTimer = missleTime;
        }
        missleBar.transform.localScale = new Vector2(missleTimer / missleTime, 1);
        
        //Check scores for updates
        alphaScoreHUD.GetComponent<Text>().text = networkManager.GetComponent<PUNManager>().getAlphaScore().ToString();
        omegaScoreHUD.GetComponent<Text>().text = networkManager.GetComponent<PUNManager>().getOmegaScore().ToString();
        
        //Timer
        float matchTime = networkManager.GetComponent<PUNManager>().getTime();
        // Minutes and zero-padded seconds, e.g. 125 s gives Floor(125 / 60) = 2 and 125 % 60 = 5,
        // shown as 2:05.
        timeTextHUD.GetComponent<Text>().text = Mathf.Floor(matchTime / 60).ToString("0") + ":" + (matchTime % 60).ToString("00");
    }

    /// <summary>
    /// Physics and input run only for the owner; remote copies are positioned by Update's
    /// interpolation instead.
    /// </summary>
    void FixedUpdate ()
    {
        //Return if not our tank
    	if (!photonView.isMine)
        {
            return;
        }
       
       //Check mobile state
        //If not mobile run basic unity controlls
        if (!isMobileGame)
        {
            // Desktop play hides the on-screen controls on every physics step.
            Joystick.SetActive(false);
            fireButton.SetActive(false);
            vertical = CrossPlatformInputManager.GetAxis("Vertical");
            horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        }
        //Mobile reads the on-screen joystick
        else
        {
            vertical = Joystick.GetComponent<VirtualJoystick>().Vertical();
            horizontal = Joystick.GetComponent<VirtualJoystick>().Horizontal();
        }
        
        //Set up all the trackpoint rays for hovering
        for (int i = 0; i < 4; i++)
        {
            // Each ray points straight down in world space from its hover point and only reaches
            // hoverHeight.
            hoverRay[i] = new Ray(hoverPoint[i].transform.position, -Vector3.up);
            
            //Hover up logic
            if (Physics.Raycast(hoverRay[i], out hoverHit[i], hoverHeight))
            {
                Debug.DrawLine(hoverPoint[i].transform.position, hoverHit[i].point);
                
                // Spring force that fades with distance, e.g. hoverHeight 2 and a hit at 0.5 gives
                // 1 - 0.25 = 0.75 of hoverForce; applying it at the point lets uneven ground tilt
                // the hull.
                rb.AddForceAtPosition(Vector3.up * hoverForce * (1f - (hoverHit[i].distance / hoverHeight)), hoverPoint[i].transform.position);
            }
            //Up or Down Force
            //Force induced if tank is flying or not touching ground
            else if(transform.position.y > hoverPoint[i].transform.position.y)
            {
                rb.AddForceAtPosition(hoverPoint[i].transform.up * (transform.position.y - hoverPoint[i].transform.position.y) * 300, hoverPoint[i].transform.position);
            }
            else
            {
                rb.AddForceAtPosition(-hoverPoint[i].transform.up * (hoverPoint[i].transform.position.y - transform.position.y) * 300, hoverPoint[i].transform.position);
            }
        }

        //Applying forces for movement
        rb.AddForce(transform.forward * vertical * moveSpeed);
        // Throttle pushes along the hull's forward axis and steering applies torque around its
        // local up axis.
        rb.AddRelativeTorque(Vector3.up * horizontal * rotationSpeed);
        
        //Animation logic
        if (horizontal > 0 || horizontal < 0 || vertical > 0 || vertical < 0)
        {
            //Forward
            if (Mathf.Abs(vertical) >= Mathf.Abs(horizontal))
            {
                if (vertical > 0)
                {
                    // In FixedUpdate deltaTime is the fixed step, e.g. 0.02 s with full throttle
                    // gives 2400 * 0.02 = 48 times moveSpeed as the clip speed.
                    leftTrackAnim["Forward"].speed = 2400 * vertical * Time.deltaTime * moveSpeed;
                    leftTrackAnim.Play("Forward");
                    rightTrackAnim["Forward"].speed = 2400 * vertical * Time.deltaTime * moveSpeed;
                    rightTrackAnim.Play("Forward");
                }
                //Reverse
                else if (vertical < 0)
                {
                    leftTrackAnim["Reverse"].speed = 2400 * Mathf.Abs(vertical) * Time.deltaTime * moveSpeed;
                    leftTrackAnim.Play("Reverse");
                    rightTrackAnim["Reverse"].speed = 2400 * Mathf.Abs(vertical) * Time.deltaTime * moveSpeed;
                    rightTrackAnim.Play("Reverse");
                }
            
                // Left and right wheels are turned with opposite Y signs for the same input.
                for (int i = 0; i < 3; i++)
                {
                    leftWheels[i].transform.Rotate(new Vector3(0, 1000 * Time.deltaTime * vertical, 0));
                    rightWheels[i].transform.Rotate(new Vector3(0, -1000 * Time.deltaTime * vertical, 0));
                }
            }

            //Turning around
            //pos horizontal
            else if (horizontal > 0 && horizontal < 0.8f)
            {
                leftTrackAnim["Forward"].speed = 2400 * horizontal * Time.deltaTime * moveSpeed;
                leftTrackAnim.Play("Forward");
                rightTrackAnim["Forward"].speed = 2400 * (1 - horizontal) * Time.deltaTime * moveSpeed;
                rightTrackAnim.Play("Forward");

                for (int i = 0; i < 3; i++)
                {
                    leftWheels[i].transform.Rotate(new Vector3(0, 1000 * Time.deltaTime * horizontal, 0));
                    rightWheels[i].transform.Rotate(new Vector3(0, -1000 * Time.deltaTime * (1 - horizontal), 0));
                }
            }
            //negative horizontal
            else if (horizontal < 0 && horizontal > -0.8f)
            {
                leftTrackAnim["Forward"].speed = 2400 * (1 - Mathf.Abs(horizontal)) * Time.deltaTime * moveSpeed;
                leftTrackAnim.Play("Forward");
                rightTrackAnim["Forward"].speed = 2400 * Mathf.Abs(horizontal) * Time.deltaTime * moveSpeed;
                rightTrackAnim.Play("Forward");

                for (int i = 0; i < 3; i++)
                {
                    leftWheels[i].transform.Rotate(new Vector3(0, 1000 * Time.deltaTime * Mathf.Abs(horizontal), 0));
                    rightWheels[i].transform.Rotate(new Vector3(0, -1000 * Time.deltaTime * (1 - Mathf.Abs(horizontal)), 0));
                }
            }
            
            //Pure turning
            //pos horizontal
            else if (horizontal >= 0.8f)
            {
                leftTrackAnim["Forward"].speed = 1600 * horizontal * Time.deltaTime * moveSpeed;
                leftTrackAnim.Play("Forward");
                rightTrackAnim["Reverse"].speed = 1600 * horizontal * Time.deltaTime * moveSpeed;
                rightTrackAnim.Play("Reverse");

                for (int i = 0; i < 3; i++)
                {
                    leftWheels[i].transform.Rotate(new Vector3(0, 660f * Time.deltaTime * Mathf.Abs(horizontal), 0));
                    rightWheels[i].transform.Rotate(new Vector3(0, 660f * Time.deltaTime * Mathf.Abs(horizontal), 0));
                }
            }
            //negative horizontal
            else if (horizontal <= -0.8f)
            {
                leftTrackAnim["Reverse"].speed = 1600 * Mathf.Abs(horizontal) * Time.deltaTime * moveSpeed;
                leftTrackAnim.Play("Reverse");
                rightTrackAnim["Forward"].speed = 1600 * Mathf.Abs(horizontal) * Time.deltaTime * moveSpeed;
                rightTrackAnim.Play("Forward");

                for (int i = 0; i < 3; i++)
                {
                    leftWheels[i].transform.Rotate(new Vector3(0, -660f * Time.deltaTime * Mathf.Abs(horizontal), 0));
                    rightWheels[i].transform.Rotate(new Vector3(0, 660f * Time.deltaTime * Mathf.Abs(horizontal), 0));
                }
            }

            //Sound
            if (hoverClip.GetComponent<AudioSource>().pitch <= 1.4f)
            {
                hoverClip.GetComponent<AudioSource>().pitch += 0.01f;
            }
            
            //Dumb bool for other sound fix
            isMoving = true;
        }

        //Stop animation and slow audio down
        else
        {
            isMoving = false;
            
            if (hoverClip.GetComponent<AudioSource>().pitch >= 0.7f)
            {
                hoverClip.GetComponent<AudioSource>().pitch -= 0.03f;
            }
        }
    }

    /// <summary>
    /// The writer sends position, velocity and rotation in that order, and the reader must take
    /// them in the same order or the casts fail.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(rb.position);
            stream.SendNext(rb.velocity);
            stream.SendNext(rb.rotation);
        }
        else
        {
            Vector3 curPosition = (Vector3)stream.ReceiveNext();
            Vector3 curVelocity = (Vector3)stream.ReceiveNext();
            Quaternion curRotation = (Quaternion)stream.ReceiveNext();

            syncTime = 0f;
            // The first receive measures from a lastSynchronizationTime of zero, so that first
            // delay equals the time since the scene started.
            syncDelay = Time.time - lastSynchronizationTime;
            lastSynchronizationTime = Time.time;

            // The target is extrapolated by velocity, e.g. position (0,0,0), velocity (5,0,0) and
            // delay 0.1 give an end of (0.5,0,0).
            syncEndPosition = curPosition + curVelocity * syncDelay;
            syncEndRotation = curRotation;
            
            // Starting from the current pose avoids a jump when a new update replaces the old
            // target.
            syncStartRotation = rb.rotation;
            syncStartPosition = rb.position;
        }
    }

    /// <summary>
    /// Only the owner sends its skin and emblem, and it sends them to the new player alone, because
    /// everyone else already has them.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer p)
    {
        if (photonView.isMine)
        {
            photonView.RPC("recieveSkin", p, remoteSkin);
        	photonView.RPC("recieveEmblem", p, remoteEmblem);
        }
    }

    /// <summary>
    /// Public so the mobile fire button can call it; the cooldown gates the whole shot, and the
    /// timer resets after any shot, hit or miss.
    /// </summary>
    public void Fire ()
    {
    	if (missleTimer >= missleTime)
        {
            Physics.Raycast(bulletPoint.transform.position, bulletPoint.transform.forward, out hit, maxDistance);
            Debug.DrawRay(bulletPoint.transform.position, bulletPoint.transform.forward * maxDistance, Color.blue);
            // The sound object is spawned for every client whether or not the ray hits.
            PhotonNetwork.Instantiate("MissleSound", bulletPoint.transform.position, bulletPoint.transform.rotation, 0);

            if (hit.collider)
            {
                if (hit.rigidbody)
                {
                    hit.rigidbody.AddForceAtPosition(bulletPoint.transform.forward * 100, hit.point);
                }
                // A Player-tagged collider needs a PhotonView here; hits on teammates still push
                // them but do no damage or scoring.
                if (hit.collider.tag == "Player" && hit.collider.GetComponent<PhotonView>().owner.GetTeam() != PhotonNetwork.player.GetTeam())
                {
                    hit.collider.GetComponent<PhotonView>().RPC("ApplyDamage", PhotonTargets.All, damage);
                    
                    //Score Updates
                    score += 4;
                    PhotonNetwork.player.SetScore(score);
                }
            }
            missleTimer = 0f;
        }
    }
    
    //Runs check for health
    void Health ()
    {
        // Called every frame on every copy, e.g. health 50 of 100 scales the bar to 0.5.
        if (healthBar)
        {
            healthBar.transform.localScale = new Vector3(1f * (health / maxHealth), 1, 1);

            if (GameObject.Find("Camera"))
            {
                healthBar.transform.LookAt(GameObject.Find("Camera").transform);
            }
        }
        
        if (healthBarHUD)
        {
            healthBarHUD.GetComponent<RectTransform>().transform.localScale = new Vector3(1 * (health / maxHealth), 1, 1);
        }

        //Respawns you if your own player and kills local tank
        if (health <= 0 && photonView.isMine)
        {
            // Only the owner respawns; destroying the networked object removes this tank from
            // every client.
            networkManager.GetComponent<PUNManager>().Respawn();
            PhotonNetwork.Destroy(gameObject);
            health = maxHealth;
        }
    }
    
    //RPC used to decided health for all clients, especially all other players
    [PunRPC]
    public void ApplyDamage(int damage)
    {
        // Runs on every client, so each copy keeps its own health in step; the guard stops damage
        // once health is at or below zero, but one hit can still take it negative, which Health
        // treats as dead.
        if (health > 0)
        {
            health -= damage;
        }
    }
    
    //Runs sync checks for skin. Theres a local Color and remote
    //Local uses player prefs and pulls from those
    void SyncSkin()
    {
        // Re-reads the stored colour every frame, so the stored value must be a valid index into
        // Skins or the array access throws.
        if (photonView.isMine)
        {
            currentSkin = PlayerPrefs.GetInt("Player Color");
            remoteSkin = currentSkin;
            transform.Find("Body").GetComponent<MeshRenderer>().material = Skins[currentSkin];
            transform.Find("Top").GetComponent<MeshRenderer>().material = Skins[currentSkin];

        }

        else
        {
            transform.Find("Body").GetComponent<MeshRenderer>().material = Skins[remoteSkin];
            transform.Find("Top").GetComponent<MeshRenderer>().material = Skins[remoteSkin];
        }
    }

    void SyncEmblem()
    {
        if (photonView.isMine)
        {
            currentEmblem = PlayerPrefs.GetInt("Player Emblem");
            remoteEmblem = currentEmblem;
            transform.Find("Emblem").GetComponent<MeshRenderer>().material = Emblems[currentEmblem];

        }

        else
        {
            transform.Find("Emblem").GetComponent<MeshRenderer>().material = Emblems[remoteEmblem];
        }
    }

    //RPCs set the remote integers
    [PunRPC]
    void recieveSkin(int skin)
    {
        // Out-of-range indices are ignored, and the previous skin stays.
        if (skin >= 0 && skin < Skins.Length)
        {
            remoteSkin = skin;
        }
    }

    [PunRPC]
    void recieveEmblem(int emblem)
    {
        // Same bounds rule as recieveSkin, against Emblems.
        if (emblem >= 0 && emblem < Emblems.Length)
        {
            remoteEmblem = emblem;
        }
    }

    //No UI stuff needs to run on clients (non local)
    //If we are local we use the HUD and do all the cool UI stuff like pausing

    //Pauses the game
    public void PauseButton()
    {
        // Toggles the pause panel and shows the mobile controls only while unpaused; it does not
        // change game time.
        if (paused)
        {
            pauseMenu.SetActive(false);
			Joystick.SetActive(true);
			fireButton.SetActive(true);
            paused = !paused;
        }
        else
        {
            pauseMenu.SetActive(true);
			Joystick.SetActive(false);
			fireButton.SetActive(false);
            paused = !paused;
        }
    }

    //Settings Options
    public void SettingsButton ()
    {
        if (settingsActive)
        {
            settingsMenu.SetActive(false);
            settingsActive = !settingsActive;
        }
        else
        {
            settingsMenu.SetActive(true);
            settingsActive = !settingsActive;
        }
    }

    //Impossible to go back in Photon so we reload the whole scene and disconnect
    //From photon
    public void ExitButton ()
    {
        // Disconnecting first means the menu scene starts with no Photon connection.
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("Menu");
    }
    
    //Getting data from PHP database
    //Adds wounded power ups which was cut
    IEnumerator CheckData ()
    {
        //Post request with the player's email
        WWWForm Form = new WWWForm();
        // Posts the stored email to checkDataURL and waits for the reply; on error every stat
        // keeps its inspector value.
        Form.AddField("Email", PlayerPrefs.GetString("Email"));
        WWW DataWWW = new WWW(checkDataURL, Form);
        yield return DataWWW;

        if (DataWWW.error != null)
        {
            Debug.LogError("Couldn't get data.");
        }
        
        else
        {
            Debug.Log("Got Data.");
            string DataString = DataWWW.text;
            // The reply needs at least 37 comma-separated fields or the indexing below throws; a
            // field that fails to parse leaves its upgrade at zero.
            dataReturn = DataString.Split(',');

            //Assigning power ups
            int.TryParse(dataReturn[33], out armorUpgrade);
            // Armour raises the health cap, and health is refilled to the new cap.
            maxHealth += armorUpgrade;
            health = maxHealth;

            int.TryParse(dataReturn[36], out damageUpgrade);
            damage += damageUpgrade;

            int.TryParse(dataReturn[34], out speedUpgrade);

            int.TryParse(dataReturn[35], out reloadUpgrade);
            // The reload upgrade shortens the cooldown in seconds, e.g. missleTime 3 with an
            // upgrade of 1 gives 2.
            missleTime -= reloadUpgrade;
        }
    }
}
