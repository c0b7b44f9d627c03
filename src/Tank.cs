/*
 * Drives one networked hover tank in a Photon match. The client that owns the tank reads joystick
 * input, applies hover and drive forces, and runs aiming, firing, perks and the HUD. Every other
 * client only interpolates its copy toward the states received in OnPhotonSerializeView. Start
 * looks up child objects and UI by path and splits setup on photonView.isMine, and Update and
 * FixedUpdate branch the same way each frame. Damage, healing, points, perks, skins and emblems
 * arrive as RPCs. Health checks every frame for death; on the owner a death pays the attacker, may
 * drop a pickup and destroys the tank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tank : Photon.MonoBehaviour
{

    [Header("Movement:")]
    public bool isMobileGame = false;
    public float moveSpeed;
    public float rotationSpeed;
    public float hoverForce;
    public float hoverHeight;
    public float downForce;
    private GameObject hoverClip;
    /// <summary>
    /// Remote copies set this in Update from whether the interpolation endpoints differ, and it
    /// drives their hover pitch. The owner sets it in FixedUpdate from joystick input.
    /// </summary>
    private bool isMoving = false;
    /// <summary>
    /// The bottomJoystick UI object; FixedUpdate reads its VirtualJoystick component for throttle
    /// and steering.
    /// </summary>
    private GameObject Joystick;
    private int speedUpgrade;
    /// <summary>
    /// Multiplies horizontal joystick input. It is derived as 1.2 * stored value + 0.3, so a stored
    /// 0 gives 0.3 and a stored 1 gives 1.5.
    /// </summary>
    public float sensitivity;
    private GameObject sensitivitySlider;

    [Header("Shooting:")]
    public GameObject bulletPrefab;
    public float bulletForce;
    public float blowBackForce;
    public int maxDistance;
    public float damage;
    public float missleTime;
    public float laserDrawSpeed;
    /// <summary>
    /// Cone half-angle in degrees around the tank's forward axis. An enemy inside it can be locked
    /// for the crosshair, and Fire aims straight at the closest such enemy.
    /// </summary>
    public float autoAimAngle;
    /// <summary>
    /// The current lock target. Update keeps it while it stays inside autoAimAngle and clears it
    /// when it leaves, and perk 3 fires its heat missile at it.
    /// </summary>
    public GameObject autoAimTank;
    private GameObject leftLaser;
    private GameObject rightLaser;
    /// <summary>
    /// Filled by Fire's raycast toward the auto-fire target.
    /// </summary>
    private RaycastHit hit;
    private Ray ray;
    /// <summary>
    /// Filled by Update's raycast toward a candidate lock target, and used to place the crosshair.
    /// </summary>
    private RaycastHit aimHit;
    private GameObject crossHair;
    private bool crossHairActive = false;
    /// <summary>
    /// Seconds since the last shot, capped at missleTime. Fire only shoots once it reaches
    /// missleTime, so missleTime is the reload interval.
    /// </summary>
    private float missleTimer;
    private int reloadUpgrade;
    private int damageUpgrade;
    /// <summary>
    /// Toggled by FireButton. While it is true, Update calls Fire every frame, so shots repeat at
    /// the reload rate.
    /// </summary>
    private bool firing = false;
    private GameObject laserInstantiate0;
    private GameObject laserInstantiate1;
    /// <summary>
    /// Zero means no perk; EnablePerk treats 1 as force field, 2 as tripmine, 3 as heat missile and
    /// 4 as turret.
    /// </summary>
    private int currentPerk = 0;
    private GameObject forceField;
    /// <summary>
    /// Makes sure the force field is hidden only once, when perkTimer drops below 15.
    /// </summary>
    private bool forceFieldDeactivated = false;
    private GameObject perkButton;
    private bool perkButtonActive;
    /// <summary>
    /// Set to 30 when a perk fires and counted down in Update; the perk button comes back at 0.
    /// With perk 1, damage is blocked while it is 15 or more, which covers the first 15 seconds.
    /// </summary>
    private float perkTimer = 0;
    /// <summary>
    /// True after a Fire call that found at least one tank on another team.
    /// </summary>
    public bool tankFound = false;
    private Vector3 autoFireTankDir;
    private float autoFireAngle;
    private GameObject autoFireTank;

    [Header("Health:")]
    public float maxHealth;
    public float health;
    private int armorUpgrade;
    /// <summary>
    /// The player named by the most recent ApplyDamage. On death this player gets the kill points
    /// and owns any dropped pickup.
    /// </summary>
    private PhotonPlayer currentAttacker;
    private DataNode dataNode;
    private List<PhotonPlayer> incomingDamagePlayer = new List<PhotonPlayer>();

    [Header("Network:")]
    public int score = 0;
    GameObject userNameText;
    GameObject networkManager;
    PUNManager punManager;
    /// <summary>
    /// The four sync fields are the endpoints for remote interpolation. OnPhotonSerializeView sets
    /// them, and the non-owner branch of Update lerps between them.
    /// </summary>
    Vector3 syncStartPosition;
    Vector3 syncEndPosition;
    Quaternion syncStartRotation;
    Quaternion syncEndRotation;
    private float lastSynchronizationTime = 0f;
    /// <summary>
    /// Seconds between the last two received updates, used as the length of each interpolation.
    /// </summary>
    private float syncDelay = 0f;
    private float syncTime = 0f;
    PunTeams.Team team;
    /// <summary>
    /// Refreshed every Update on the owner. Fire scans whatever the latest refresh found, which
    /// includes this tank, but its own team filter skips it.
    /// </summary>
    private GameObject[] tanks;
    private GameObject[] enemyTanks;

    [Header("Customization:")]
    public Material[] Skins = new Material[0];
    public Material[] Emblems = new Material[0];

    GameObject canvas;
    GameObject pauseMenu;
    bool paused = false;
    GameObject settingsMenu;
    bool settingsActive = false;
    GameObject healthBar;
    GameObject healthBarHUD;
    GameObject timeTextHUD;
    GameObject alphaScoreHUD;
    GameObject omegaScoreHUD;
    GameObject fireButton;
    GameObject missleBar;
    GameObject infoText;
    bool infoTextActive = true;
    /// <summary>
    /// FixedUpdate samples these from the joystick, and Update reads vertical to shape the thruster
    /// particles.
    /// </summary>
    float vertical;
    float horizontal;

    /// <summary>
    /// A value of 1 selects the tilting hover behaviour in FixedUpdate; any other value lowers
    /// hoverForce while turning.
    /// </summary>
    int currentTank;
    AudioSource hoverPitchComponent;
    /// <summary>
    /// One ray, hit and point for each corner object hoverPoint0 to hoverPoint3.
    /// </summary>
    Ray[] hoverRay = new Ray[4];
    RaycastHit[] hoverHit = new RaycastHit[4];
    GameObject[] hoverPoint = new GameObject[4];
    GameObject bulletPoint;
    GameObject instance;
    int currentSkin;
    /// <summary>
    /// The skin index applied to the body. On the owner it equals currentSkin and is resent to each
    /// joining player.
    /// </summary>
    int remoteSkin;
    int currentEmblem;
    int remoteEmblem;
    RectTransform healthBarHUDScale;
    Rigidbody rb;
    /// <summary>
    /// The tank's own child camera, detached in Start so FixedUpdate can move it smoothly.
    /// Non-owner copies destroy it.
    /// </summary>
    GameObject camera;
    /// <summary>
    /// The local player's camera, found by name every Update; name tags and health bars turn to
    /// face it.
    /// </summary>
    GameObject localCamera;
    /// <summary>
    /// The scene camera, re-enabled when the owner's tank dies.
    /// </summary>
    GameObject mainCamera;
    GameObject miniMapCamera;
    GameObject miniMap;
    VirtualJoystick joyStickComponent;
    GameObject currentIcon;
    GameObject sameIcon;
    GameObject oppositeIcon;
    ParticleSystem leftThrustParticle;
    ParticleSystem rightThrustParticle;
    ParticleSystem hoverParticle;
    /// <summary>
    /// Only filled on the owner, which is the only side that reaches the proximity check in Update.
    /// </summary>
    GameObject[] spawnPoints;
    /// <summary>
    /// True while within 20 units of any spawn point; PerkButton refuses to fire perks in that
    /// case.
    /// </summary>
    private bool closeToSpawnpoint = false;

    void Start()
    {
        // Inspector default, which the owner branch below replaces with DataNode values.
        health = maxHealth;
        for (int i = 0; i < 4; i++)
        {
            // Requires children named hoverPoint0 to hoverPoint3. transform.Find returns null for
            // a missing child, so .gameObject would throw here.
            hoverPoint[i] = transform.Find("hoverPoint" + i).gameObject;
        }
        rb = gameObject.GetComponent<Rigidbody>();
        dataNode = GameObject.FindGameObjectWithTag("dataNode").GetComponent<DataNode>();
        camera = transform.Find("Camera").gameObject;
        // Detached so the camera does not rotate rigidly with the tank; FixedUpdate follows the
        // tank with a lerp instead.
        camera.transform.parent = null;
        healthBar = transform.Find("healthBar").gameObject;
        bulletPoint = transform.Find("bulletPoint").gameObject;
        leftLaser = transform.Find("laserPoint0").gameObject;
        rightLaser = transform.Find("laserPoint1").gameObject;
        networkManager = GameObject.Find("Network Manager");
        punManager = networkManager.GetComponent<PUNManager>();
        userNameText = transform.Find("userName").gameObject;
        score = ScoreExtensions.GetScore(PhotonNetwork.player);
        hoverClip = transform.Find("hoverAudio").gameObject;
        canvas = camera.transform.Find("Canvas").gameObject;
        alphaScoreHUD = camera.transform.Find("Canvas/TopPanel/alphaScore").gameObject;
        omegaScoreHUD = camera.transform.Find("Canvas/TopPanel/omegaScore").gameObject;
        timeTextHUD = camera.transform.Find("Canvas/TopPanel/timeText").gameObject;
        healthBarHUD = camera.transform.Find("Canvas/TopPanel/Health/healthBar").gameObject;
        Joystick = camera.transform.Find("Canvas/bottomJoystick").gameObject;
        fireButton = camera.transform.Find("Canvas/fireButton").gameObject;
        infoText = camera.transform.Find("Canvas/infoText").gameObject;
        pauseMenu = camera.transform.Find("Canvas/PausePanel").gameObject;
        sensitivitySlider = camera.transform.Find("Canvas/SettingsPanel/GraphicsPanel1/Viewport/Content/sensitivityText/Slider").gameObject;
        miniMapCamera = transform.Find("miniMapCamera").gameObject;
        // Detached as well. Update keeps it 100 units above the tank, looking straight down.
        miniMapCamera.transform.parent = null;
        pauseMenu.SetActive(false);
        settingsMenu = camera.transform.Find("Canvas/SettingsPanel").gameObject;
        settingsMenu.SetActive(false);
        currentIcon = transform.Find("currentIcon").gameObject;
        sameIcon = transform.Find("sameIcon").gameObject;
        oppositeIcon = transform.Find("oppositeIcon").gameObject;
        crossHair = transform.Find("crossHair").gameObject;
        crossHair.SetActive(false);
        missleTimer = missleTime;
        hoverPitchComponent = hoverClip.GetComponent<AudioSource>();
        healthBarHUDScale = healthBarHUD.GetComponent<RectTransform>();
        joyStickComponent = Joystick.GetComponent<VirtualJoystick>();
        tanks = GameObject.FindGameObjectsWithTag("Player");
        leftThrustParticle = transform.Find("leftThrustParticle").GetComponent<ParticleSystem>();
        rightThrustParticle = transform.Find("rightThrustParticle").GetComponent<ParticleSystem>();
        hoverParticle = transform.Find("hoverParticle").GetComponent<ParticleSystem>();
        forceField = transform.Find("forceField").gameObject;
        forceField.SetActive(false);
        perkButton = camera.transform.Find("Canvas/perkButton").gameObject;

        // On remote copies remoteSkin and remoteEmblem are still 0 here, so index 0 shows until
        // recieveSkin and recieveEmblem arrive.
        SyncSkin();
        SyncEmblem();
        team = TeamExtensions.GetTeam(photonView.owner);
        if (photonView.isMine)
        {
            currentPerk = dataNode.GetCurrentPerk();
            // The owner's stats come from DataNode and overwrite the inspector values.
            maxHealth = dataNode.GetMaxHealth();
            health = maxHealth;
            damage = dataNode.GetDamage();
            moveSpeed = dataNode.GetMoveSpeed();
            missleTime = dataNode.GetMissleTime();
            currentTank = dataNode.GetCurrentTank();
            if (currentPerk == 0)
            {
                perkButton.SetActive(false);
            }
            sensitivity = 1.2f * PlayerPrefs.GetFloat("Sensitivity") + 0.3f;
            currentSkin = dataNode.GetCurrentSkin();
            currentEmblem = dataNode.GetCurrentEmblem();
            remoteSkin = currentSkin;
            remoteEmblem = currentEmblem;
            // PhotonTargets.All includes this client, so the local copy also runs recieveSkin.
            // Players who join later are covered by OnPhotonPlayerConnected.
            photonView.RPC("recieveSkin", PhotonTargets.All, remoteSkin);
            photonView.RPC("recieveEmblem", PhotonTargets.All, remoteEmblem);
            gameObject.name = PhotonNetwork.player.NickName;
            userNameText.GetComponent<TextMesh>().text = PhotonNetwork.player.NickName;
            // The owner hides its own world-space name, icons and health bar; it uses the HUD
            // health bar instead.
            oppositeIcon.SetActive(false);
            sameIcon.SetActive(false);
            healthBar.SetActive(false);
            userNameText.SetActive(false);
            mainCamera = GameObject.FindWithTag("MainCamera");
            QualitySettings.antiAliasing = PlayerPrefs.GetInt("Anti Aliasing");
            hoverParticle.gameObject.SetActive(false);
            spawnPoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
        }
        else
        {
            // Remote copies lose both cameras. FixedUpdate returns early and Update returns before
            // the minimap code on these copies, so neither camera is used again.
            Destroy(camera);
            Destroy(miniMapCamera);
            localCamera = GameObject.Find("Camera");
            crossHair.SetActive(false);
            canvas.SetActive(false);
            currentIcon.SetActive(false);
            userNameText.GetComponent<TextMesh>().text = photonView.owner.NickName;
            gameObject.name = photonView.owner.NickName;
            hoverPitchComponent.volume = 0.5f;
        }

        // This runs for both branches, but on remote copies the canvas is already disabled, so the
        // controls stay hidden there.
        Joystick.SetActive(true);
        fireButton.SetActive(true);
        if (currentPerk != 0)
        {
            perkButton.SetActive(true);
        }
    }

    void Update()
    {
        // Looked up by name every frame, so the billboards below follow whichever camera is
        // currently named Camera.
        localCamera = GameObject.Find("Camera");
        // Runs on every client to scale the bars. Only the owner acts on a death.
        Health();
        // With perk 1 the force field shows from 30 down to 15, and the button returns at 0, so
        // the cooldown is 30 seconds in all.
        if (perkTimer > 0)
        {
            perkTimer -= Time.deltaTime;
            if (currentPerk == 1 && perkTimer < 15 && !forceFieldDeactivated)
            {
                forceFieldDeactivated = true;
                forceField.SetActive(false);
            }
        }
        else
        {
            perkTimer = 0;
            if (photonView.isMine && !perkButtonActive && currentPerk != 0)
            {
                perkButton.SetActive(true);
                perkButtonActive = true;
            }
        }
        if (localCamera)
        {
            userNameText.transform.LookAt(localCamera.transform);
        }
        // On the owner these endpoints are never written, so this gives false there and
        // FixedUpdate sets isMoving from input instead.
        if (syncStartPosition != syncEndPosition)
        {
            isMoving = true;
        }
        else
        {
            isMoving = false;
        }

        // Remote copies are coloured relative to the local player's team: red and the opposite
        // icon for enemies, black and the same icon for teammates.
        if (!photonView.isMine)
        {
            if (team != TeamExtensions.GetTeam(PhotonNetwork.player))
            {
                userNameText.GetComponent<TextMesh>().color = Color.red;
                sameIcon.SetActive(false);
                oppositeIcon.SetActive(true);
            }
            else
            {
                userNameText.GetComponent<TextMesh>().color = Color.black;
                oppositeIcon.SetActive(false);
                sameIcon.SetActive(true);
            }
            // The fraction syncTime / syncDelay goes from 0 to 1 over one update gap. Example:
            // packets 0.1 s apart, 0.05 s after receipt gives 0.5, so the copy is halfway. Unity's
            // Lerp clamps it, so after the gap the copy holds at the end point.
            syncTime += Time.deltaTime;
            rb.position = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
            rb.rotation = Quaternion.Lerp(syncStartRotation, syncEndRotation, syncTime / syncDelay);
            if (isMoving)
            {
                if (hoverPitchComponent.pitch <= 1.4)
                {
                    hoverPitchComponent.pitch += 0.01f;
                }
            }
            else
            {
                if (hoverPitchComponent.pitch >= 0.7)
                {
                    hoverPitchComponent.pitch -= 0.03f;
                }
            }
            // Remote copies stop here; aiming, HUD, firing and the minimap are owner-only.
            return;
        }
        else
        {
            if (!punManager.GetMatchStarted())
            {
                infoText.GetComponent<Text>().text = "Waiting For Players";
            }
            else
            {
                infoText.GetComponent<Text>().text = punManager.GetInfo();
            }
        }

        // Any spawn point within 20 units sets the flag, which is then assigned once after the
        // loop.
        bool foundPoint = false;
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            if (Vector3.Distance(gameObject.transform.position, spawnPoints[i].transform.position) < 20)
            {
                foundPoint = true;
            }
        }
        closeToSpawnpoint = foundPoint;
        

        // Auto-aim. An enemy inside the cone is locked if nothing is locked yet or if it is
        // already the lock target. A ray from bulletPoint toward it then shows the crosshair only
        // when it hits an enemy Player collider, so cover hides the crosshair.
        tanks = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < tanks.Length; i++)
        {
            if (tanks[i] != gameObject && TeamExtensions.GetTeam(tanks[i].GetComponent<PhotonView>().owner) != team)
            {
                Vector3 dir = tanks[i].transform.position - transform.position;
                float angle = Vector3.Angle(dir, transform.forward);
                if (angle < autoAimAngle && tanks[i] == autoAimTank ||
                    angle < autoAimAngle && autoAimTank == null)
                {
                    if (autoAimTank == null)
                    {
                        autoAimTank = tanks[i];
                    }
                    Physics.Raycast(bulletPoint.transform.position, dir, out aimHit, maxDistance);
                    if (aimHit.collider)
                    {
                        if (aimHit.collider.tag == "Player" && TeamExtensions.GetTeam(aimHit.collider.GetComponent<PhotonView>().owner) != team)
                        {
                            if (!crossHairActive)
                            {
                                crossHair.SetActive(true);
                                crossHairActive = true;
                            }
                            crossHair.transform.position = aimHit.point;
                            // The scale grows with distance as 0.01 * d + 0.2, so the crosshair
                            // stays readable. Example: at 50 units the scale is 0.7 on every axis.
                            crossHair.transform.localScale = new Vector3(0.01f * Vector3.Distance(bulletPoint.transform.position, aimHit.point) + 0.2f, 0.01f * Vector3.Distance(bulletPoint.transform.position, aimHit.point) + 0.2f, 0.01f * Vector3.Distance(bulletPoint.transform.position, aimHit.point) + 0.2f);
                            crossHair.transform.LookAt(camera.transform);  
                        }
                        else
                        {
                            if (crossHairActive)
                            {
                                crossHair.SetActive(false);
                                crossHairActive = false;
                            }
                        }
                    }
                    else
                    {
                        if (crossHairActive)
                        {
                            crossHair.SetActive(false);
                            crossHairActive = false;
                        }
                    }
                }
                else
                {
                    // A locked target is released only once its own angle reaches autoAimAngle;
                    // the crosshair is hidden here only when nothing is locked.
                    if (autoAimTank != null)
                    {
                        Vector3 dir2 = autoAimTank.transform.position - transform.position;
                        float angle2 = Vector3.Angle(dir2, transform.forward);
                        if (angle2 >= autoAimAngle)
                        {
                            autoAimTank = null;
                        }
                    }
                    else
                    {
                        if (crossHairActive)
                        {
                            crossHair.SetActive(false);
                            crossHairActive = false;
                        }
                    }
                }
            }
            else
            {
                // Teammates and this tank itself hide the crosshair only when nothing is locked.
                if (autoAimTank == null && crossHairActive)
                {
                    crossHair.SetActive(false);
                    crossHairActive = false;
                }
            }
        }
        // Capped so the timer never goes above the reload interval.
        missleTimer += Time.deltaTime;
        if (missleTimer > missleTime)
        {
            missleTimer = missleTime;
        }
        alphaScoreHUD.GetComponent<Text>().text = punManager.getAlphaScore().ToString();
        omegaScoreHUD.GetComponent<Text>().text = punManager.getOmegaScore().ToString();
        float fMatchTime = punManager.getTime();
        // Minutes and two-digit seconds. Example: 125.4 gives Floor(2.09) = 2 and 125.4 % 60 =
        // 5.4, which prints as "05", so the text is "2:05".
        timeTextHUD.GetComponent<Text>().text = Mathf.Floor(fMatchTime / 60).ToString("0") + ":" + (fMatchTime % 60).ToString("00");
        if (firing)
        {
            Fire();
        }
        // Repeated every frame while the references live, so the newest lasers never collide with
        // their own tank.
        if (laserInstantiate0)
        {
            Physics.IgnoreCollision(this.GetComponent<Collider>(), laserInstantiate0.GetComponent<Collider>());
        }
        if (laserInstantiate1)
        {
            Physics.IgnoreCollision(this.GetComponent<Collider>(), laserInstantiate1.GetComponent<Collider>());
        }
        // ShapeModule and MainModule are struct handles, but setting their properties writes
        // through to the particle systems.
        ParticleSystem.ShapeModule leftShape = leftThrustParticle.shape;
        ParticleSystem.ShapeModule rightShape = rightThrustParticle.shape;
        ParticleSystem.MainModule leftMain = leftThrustParticle.main;
        ParticleSystem.MainModule rightMain = rightThrustParticle.main;
        
        if (vertical > 0)
        {
            // Full throttle narrows the cone to 20 degrees and half throttle to 42.5. Reversing
            // widens it to 65 and keeps the particles local, and zero input leaves the last
            // settings in place.
            leftShape.angle = (-45 * vertical + 65);
            rightShape.angle = (-45 * vertical + 65);
            leftMain.simulationSpace = ParticleSystemSimulationSpace.World;
            rightMain.simulationSpace = ParticleSystemSimulationSpace.World;
        }
        else if (vertical < 0)
        {
            leftShape.angle = 65;
            rightShape.angle = 65;
            leftMain.simulationSpace = ParticleSystemSimulationSpace.Local;
            rightMain.simulationSpace = ParticleSystemSimulationSpace.Local;
        }

        // A fixed straight-down view centred on the tank; the world rotation is reset because the
        // camera was detached in Start.
        miniMapCamera.transform.eulerAngles = new Vector3(90, 0, 0);
        miniMapCamera.transform.position = new Vector3(transform.position.x, transform.position.y + 100f, transform.position.z);
    }

    void FixedUpdate()
    {
        // Only the owner simulates physics; remote copies are positioned by interpolation in
        // Update.
        if (!photonView.isMine)
        {
            return;
        }
        vertical = joyStickComponent.Vertical();
        horizontal = joyStickComponent.Horizontal() * sensitivity;
        

        // Each corner casts down for hoverHeight units. On a hit, a spring force of hoverForce *
        // (1 - distance / hoverHeight) is applied at that corner. Example: with height 2 and
        // distance 0.5 the force is 0.75 * hoverForce, and at distance 2 it is zero.
        for (int i = 0; i < 4; i++)
        {
            hoverRay[i] = new Ray(hoverPoint[i].transform.position, -transform.up);
            if (Physics.Raycast(hoverRay[i], out hoverHit[i], hoverHeight))
            {
                // Corners 0 and 3 get the opposite height change from corners 1 and 2. For tank 1
                // at horizontal = 1 that is 2.25 against 1.75, which banks the hull into the turn.
                // hoverHeight is a single shared field, so each corner's ray uses the height the
                // previous corner set.
                if (i == 0 || i == 3)
                {
                    if (currentTank == 1)
                    {
                        if (Mathf.Abs(horizontal) > 0.4f)
                        {
                            hoverHeight = (0.25f * horizontal) + 2f;
                        }
                        else
                        {
                            hoverHeight = 2f;
                        }
                    }
                    else
                    {
                        // For other tanks, turning lowers the lift: |horizontal| = 0 gives 1000
                        // and |horizontal| = 1 gives 450. This replaces the inspector value.
                        hoverForce = -550f * Mathf.Abs(horizontal) + 1000f;
                        hoverHeight = 2f;
                    }
                    rb.AddForceAtPosition(transform.up * hoverForce * (1 - (hoverHit[i].distance / hoverHeight)), hoverPoint[i].transform.position);
                }
                else
                {
                    if (currentTank == 1)
                    {
                        if (Mathf.Abs(horizontal) > 0.4f)
                        {
                            hoverHeight = (-0.25f * horizontal) + 2f;
                        }
                        else
                        {
                            hoverHeight = 2f;
                        }
                    }
                    else
                    {
                        hoverForce = -550f * Mathf.Abs(horizontal) + 1000f;
                        hoverHeight = 2f;
                    }
                    rb.AddForceAtPosition(transform.up * hoverForce * (1 - (hoverHit[i].distance / hoverHeight)), hoverPoint[i].transform.position);
                }
            }
            else
            {
                // A corner with no ground below pulls the tank down by downForce. It also gets a
                // force proportional to its height difference from the centre, which pushes the
                // hull back toward level.
                rb.AddForce(-transform.up * downForce);
                if (transform.position.y > hoverPoint[i].transform.position.y)
                {
                    rb.AddForceAtPosition(hoverPoint[i].transform.up * (transform.position.y - hoverPoint[i].transform.position.y) * hoverForce, hoverPoint[i].transform.position);
                }
                else
                {
                    rb.AddForceAtPosition(-hoverPoint[i].transform.up * (hoverPoint[i].transform.position.y - transform.position.y) * hoverForce, hoverPoint[i].transform.position);
                }
            }
        }

        if (camera)
        {
            float distanceAway = 9.35f;
            float distanceUp = 4.7f;
            float smooth = 5f;
            bool lookAt = true;
            float lookSmooth = 10f;

            // The follow target is 4.7 units up and 9.35 units behind in the tank's local space;
            // the lerp factor deltaTime * 5 makes the camera trail behind.
            Vector3 targetPosition = transform.TransformPoint(0, distanceUp, -distanceAway);

            camera.transform.position = Vector3.Lerp(camera.transform.position, targetPosition, Time.deltaTime * smooth);

            if (lookAt)
            {
                Quaternion rotation = Quaternion.LookRotation(transform.position - camera.transform.position, transform.up);
                camera.transform.rotation = Quaternion.Slerp(camera.transform.rotation, rotation, Time.deltaTime * lookSmooth);
                // Clears roll after the slerp so the camera horizon stays level when the hull
                // banks.
                camera.transform.rotation = Quaternion.Euler(new Vector3(camera.transform.eulerAngles.x, camera.transform.eulerAngles.y, 0));
            }
            else
            {
                camera.transform.LookAt(transform.position, transform.up);
            }
        }

        // Throttle pushes along the hull's forward axis, and steering applies torque about its
        // local up axis.
        rb.AddForce(transform.forward * vertical * moveSpeed);
        rb.AddRelativeTorque(Vector3.up * horizontal * rotationSpeed);

        if (horizontal > 0 || horizontal < 0 || vertical > 0 || vertical < 0)
        {
            // Target pitch rises with throttle: 0 gives 0.6222 and full gives 1.4. Each physics
            // step moves the pitch up by 0.01 or down by 0.03 toward it.
            float wantPitch = ((0.7778f) * Mathf.Abs(vertical) + 0.6222f);
            if(hoverPitchComponent.pitch < wantPitch)
            {
                hoverPitchComponent.pitch += 0.01f;
            }else if(hoverPitchComponent.pitch > wantPitch)
            {
                hoverClip.GetComponent<AudioSource>().pitch -= 0.03f;
            }else if(hoverPitchComponent.pitch == wantPitch)
            {
                hoverPitchComponent.pitch = wantPitch;
            }
            isMoving = true;
        }
        else
        {
            isMoving = false;
            if (hoverPitchComponent.pitch >= 0.7)
            {
                hoverPitchComponent.pitch -= 0.03f;
            }
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The reading side must take the values back in the same order: position, velocity,
        // rotation.
        if (stream.isWriting)
        {
            stream.SendNext(rb.position);
            stream.SendNext(rb.velocity);
            stream.SendNext(rb.rotation);
        }
        else
        {
            Vector3 position = (Vector3)stream.ReceiveNext();
            Vector3 velocity = (Vector3)stream.ReceiveNext();
            Quaternion rotation = (Quaternion)stream.ReceiveNext();

            syncTime = 0f;
            // The gap between the last two arrivals becomes the interpolation length used in
            // Update.
            syncDelay = Time.time - lastSynchronizationTime;
            lastSynchronizationTime = Time.time;

            // Extrapolates one gap ahead. Example: velocity 10 forward and a gap of 0.1 s put the
            // end point 1 unit past the reported position. The start is where the copy is now, so
            // it does not jump.
            syncEndPosition = position + velocity * syncDelay;
            syncEndRotation = rotation;
            syncStartRotation = rb.rotation;
            syncStartPosition = rb.position;
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer p)
    {
        // Only the owner's copy sends, and it sends to the newcomer alone.
        if (photonView.isMine)
        {
            photonView.RPC("recieveSkin", p, remoteSkin);
            photonView.RPC("recieveEmblem", p, remoteEmblem);
        }
    }

    /// <summary>
    /// Needs the game unpaused and the reload finished. It picks the enemy with the smallest angle
    /// to forward, raycasts toward it if that angle is within autoAimAngle, and spawns two
    /// networked lasers. Only a Player hit of another team gets ApplyDamage.
    /// </summary>
    public void Fire()
    {
        if (!paused)
        {
            if (missleTimer >= missleTime)
            {
                autoFireTank = null;
                tankFound = false;
                // Starts from the first enemy found and replaces it whenever a later enemy has a
                // smaller angle to forward.
                for (int i = 0; i < tanks.Length; i++)
                {
                    if(TeamExtensions.GetTeam(tanks[i].GetComponent<PhotonView>().owner) != team)
                    {
                        tankFound = true;
                        if(autoFireTank == null)
                        {
                            autoFireTank = tanks[i];
                        }
                        autoFireTankDir = autoFireTank.transform.position - transform.position;
                        autoFireAngle = Vector3.Angle(autoFireTankDir, transform.forward);
                        Vector3 dir2 = tanks[i].transform.position - transform.position;
                        float angle2 = Vector3.Angle(dir2, transform.forward);
                        if(angle2 < autoFireAngle)
                        {
                            autoFireTank = tanks[i];
                            autoFireTankDir = dir2;
                            autoFireAngle = angle2;
                        }
                    }
                }
                if(autoFireAngle <= autoAimAngle && tankFound)
                {
                    ray = new Ray(bulletPoint.transform.position, autoFireTankDir);
                    // If this ray hits nothing within maxDistance, no laser is spawned; the sound
                    // and reload reset below still run.
                    if (Physics.Raycast(ray, out hit, maxDistance))
                    {
                        if (hit.collider)
                        {
                            if (hit.rigidbody)
                            {
                                // Any physics body that is hit gets a 100-unit push along the
                                // muzzle direction.
                                hit.rigidbody.AddForceAtPosition(bulletPoint.transform.forward * 100f, hit.point);
                            }
                            if (hit.collider.tag == "Player")
                            {
                                laserInstantiate0 = PhotonNetwork.Instantiate("Laser", leftLaser.transform.position, Quaternion.LookRotation(ray.direction), 0);
                                laserInstantiate1 = PhotonNetwork.Instantiate("Laser", rightLaser.transform.position, Quaternion.LookRotation(ray.direction), 0);
                                laserInstantiate0.GetComponent<Laser>().SetOwner(gameObject);
                                laserInstantiate1.GetComponent<Laser>().SetOwner(gameObject);
                                if (TeamExtensions.GetTeam(hit.collider.GetComponent<PhotonView>().owner) != TeamExtensions.GetTeam(PhotonNetwork.player))
                                {
                                    // Sent to all clients, so every copy of the target runs
                                    // ApplyDamage and subtracts the same amount.
                                    hit.collider.GetComponent<PhotonView>().RPC("ApplyDamage", PhotonTargets.All, damage, PhotonNetwork.player);
                                }
                            }
                            else
                            {
                                // On a miss of any player, the lasers take the laser points'
                                // rotations with the x component set to 0 instead of aiming along
                                // the ray.
                                laserInstantiate0 = PhotonNetwork.Instantiate("Laser", leftLaser.transform.position, new Quaternion(0, leftLaser.transform.rotation.y, leftLaser.transform.rotation.z, leftLaser.transform.rotation.w), 0);
                                laserInstantiate1 = PhotonNetwork.Instantiate("Laser", rightLaser.transform.position, new Quaternion(0, rightLaser.transform.rotation.y, rightLaser.transform.rotation.z, rightLaser.transform.rotation.w), 0);
                                laserInstantiate0.GetComponent<Laser>().SetOwner(gameObject);
                                laserInstantiate1.GetComponent<Laser>().SetOwner(gameObject);
                            }
                        }
                    }
                } 
                else if(autoFireAngle > autoAimAngle && tankFound)
                {
                    laserInstantiate0 = PhotonNetwork.Instantiate("Laser", leftLaser.transform.position, new Quaternion(0, leftLaser.transform.rotation.y, leftLaser.transform.rotation.z, leftLaser.transform.rotation.w), 0);
                    laserInstantiate1 = PhotonNetwork.Instantiate("Laser", rightLaser.transform.position, new Quaternion(0, rightLaser.transform.rotation.y, rightLaser.transform.rotation.z, rightLaser.transform.rotation.w), 0);
                    laserInstantiate0.GetComponent<Laser>().SetOwner(gameObject);
                    laserInstantiate1.GetComponent<Laser>().SetOwner(gameObject);
                }
                if (!tankFound)
                {
                    laserInstantiate0 = PhotonNetwork.Instantiate("Laser", leftLaser.transform.position, new Quaternion(0, leftLaser.transform.rotation.y, leftLaser.transform.rotation.z, leftLaser.transform.rotation.w), 0);
                    laserInstantiate1 = PhotonNetwork.Instantiate("Laser", rightLaser.transform.position, new Quaternion(0, rightLaser.transform.rotation.y, rightLaser.transform.rotation.z, rightLaser.transform.rotation.w), 0);
                    laserInstantiate0.GetComponent<Laser>().SetOwner(gameObject);
                    laserInstantiate1.GetComponent<Laser>().SetOwner(gameObject);
                }
                PhotonNetwork.Instantiate("MissleSound", bulletPoint.transform.position, bulletPoint.transform.rotation, 0);
                // Restarts the reload for every shot that passed the gate, whichever branch above
                // ran.
                missleTimer = 0;
            }
        }
    }

    public void FireButton()
    {
        firing = !firing;
    }

    public void ChangeSensitivity()
    {
        // Uses the same mapping as Start and stores the raw slider value, which Start reads on the
        // next spawn.
        sensitivity = 1.2f * sensitivitySlider.GetComponent<Slider>().value + 0.3f;
        PlayerPrefs.SetFloat("Sensitivity", sensitivitySlider.GetComponent<Slider>().value);
    }

    private void Health()
    {
        if (healthBar)
        {
            // Width follows the health fraction; 50 of 100 gives 0.5.
            healthBar.transform.localScale = new Vector3(1f * (health / maxHealth), 1f, 1f);
            if (localCamera)
            {
                healthBar.transform.LookAt(localCamera.transform);
            }
        }
        if (healthBarHUD)
        {
            healthBarHUDScale.localScale = new Vector3(1f * (health / maxHealth), 1f, 1f);
        }
        if (health > maxHealth)
        {
            health = maxHealth;
        }
        // Death is handled only by the owner. The scene camera is switched on first because the
        // tank, and its camera with it, is destroyed at the end.
        if (health <= 0 && photonView.isMine)
        {
            mainCamera.GetComponent<Camera>().enabled = true;
            mainCamera.GetComponent<AudioListener>().enabled = true;
            // Targets the attacker's client. There this tank's view is not theirs, so
            // RecievePoints adds money and a kill for them.
            photonView.RPC("RecievePoints", currentAttacker, 50, PhotonNetwork.player);
            punManager.Respawn();
            camera.GetComponent<TankCamera>().Dead(currentAttacker);
            Destroy(miniMapCamera);
            crossHair.SetActive(true);
            PhotonNetwork.Instantiate("Explosion", transform.position, Quaternion.identity, 0);
            // Random.Range(int, int) excludes its upper bound. That gives Health 15/75, Money
            // 12/75 (4/5 * 1/5), Osleurium 16/75 (16/25 * 1/3), and no drop 32/75.
            int oneIn = Random.Range(0, 5);
            if (oneIn == 3)
            {
                GameObject temp = PhotonNetwork.Instantiate("Health Pickup", transform.position, Quaternion.identity, 0);
                temp.GetComponent<PhotonView>().RPC("SetOwner", PhotonTargets.All, currentAttacker);
            }
            else
            {
                int oneIn2 = Random.Range(0, 5);
                if (oneIn2 == 3)
                {
                    GameObject temp = PhotonNetwork.Instantiate("Money Pickup", transform.position, Quaternion.identity, 0);
                    temp.GetComponent<PhotonView>().RPC("SetOwner", PhotonTargets.All, currentAttacker);
                }
                else
                {
                    int oneIn3 = Random.Range(0, 3);
                    if (oneIn3 == 2)
                    {
                        GameObject temp = PhotonNetwork.Instantiate("Osleurium Pickup", transform.position, Quaternion.identity, 0);
                        temp.GetComponent<PhotonView>().RPC("SetOwner", PhotonTargets.All, currentAttacker);
                    }
                }
            }
            PhotonNetwork.Destroy(gameObject);
            health = maxHealth;
        }
    }

    [PunRPC]
    public void ApplyDamage(float damage, PhotonPlayer player)
    {
        // Runs on every client, because Fire sends it to all of them.
        incomingDamagePlayer.Add(player);
        currentAttacker = player;
        if (health > 0)
        {
            // With the force field perk, damage counts only once perkTimer is below 15;
            // EnablePerk(1) is broadcast, so every copy agrees on this.
            if (currentPerk == 1)
            {
                if (perkTimer < 15)
                {
                    health -= damage;
                }
            }
            else
            {
                health -= damage;
            }
        }
    }

    [PunRPC]
    public void AddHealth(int healthPoints)
    {
        // Clamped to maxHealth. Example: health 80, max 100 and +30 give 100.
        if(health + healthPoints > maxHealth)
        {
            health = maxHealth;
        }else
        {
            health += healthPoints;
        }
    }

    [PunRPC]
    public void AddPoints(int points)
    {
        // Money is credited only on the owning client, once, even though the RPC may reach every
        // copy.
        if (photonView.isMine)
        {
            punManager.AddMoney(points);
        }
    }

    [PunRPC]
    public void AddOsleurium()
    {
        if (photonView.isMine)
        {
            punManager.AddOsleurium();
        }
    }

    [PunRPC]
    public void RecievePoints(int points, PhotonPlayer killedPlayer)
    {
        // Adds to the score of the local player on whichever client runs this, which for the death
        // RPC is the killer.
        score = ScoreExtensions.GetScore(PhotonNetwork.player) + points;
        if (!photonView.isMine)
        {
            // On the killer's client this view belongs to the victim, so the reward, kill-feed
            // broadcast and kill count happen only there.
            punManager.AddMoney(points);
            punManager.photonView.RPC("UpdateInfo", PhotonTargets.All, PhotonNetwork.player, killedPlayer);
            punManager.AddKill();
        }
        ScoreExtensions.SetScore(PhotonNetwork.player, score);
    }

    public void PerkButton()
    {
        // A perk is allowed only after the cooldown has reached exactly 0, after the match has
        // started, and away from spawn points.
        if (perkTimer == 0 && punManager.GetMatchStarted() && !closeToSpawnpoint)
        {
            photonView.RPC("EnablePerk", PhotonTargets.All, currentPerk);
        }
    }

    [PunRPC]
    public void EnablePerk(int p)
    {
        // The force field runs on every client so all copies show it and block damage. Perks 2 to
        // 4 act only on the owner, which spawns the networked object.
        if (p == 1)
        {
            forceField.SetActive(true);
            forceFieldDeactivated = false;
            currentPerk = p;
            perkTimer = 30;
            if (photonView.isMine)
            {
                perkButtonActive = false;
                perkButton.SetActive(false);
            }
        }else if(p == 2)
        {
            if (photonView.isMine)
            {
                // The tripmine is placed 10 units behind the tank, given this player's team and
                // player through SetData, and kept from colliding with the tank.
                GameObject instance = PhotonNetwork.Instantiate("Tripmine", transform.position - transform.forward * 10f, Quaternion.Euler(0, 0, 0), 0);
                instance.GetComponent<PhotonView>().RPC("SetData", PhotonTargets.All, TeamExtensions.GetTeam(PhotonNetwork.player), PhotonNetwork.player);
                Physics.IgnoreCollision(gameObject.GetComponent<Collider>(), instance.GetComponent<Collider>());
                currentPerk = p;
                perkTimer = 30;
                if (photonView.isMine)
                {
                    perkButtonActive = false;
                    perkButton.SetActive(false);
                }
            }
        }else if(p == 3)
        {
            // With no locked target nothing happens, so the perk is not spent and the button
            // stays.
            if (photonView.isMine && autoAimTank)
            {
                currentPerk = p;
                perkTimer = 30;
                if (photonView.isMine)
                {
                    perkButtonActive = false;
                    perkButton.SetActive(false);
                }
                GameObject instance = PhotonNetwork.Instantiate("Heat Missle", transform.position + transform.forward * 10f, transform.rotation, 0);
                instance.GetComponent<HeatMissle>().SetPlayerLock(autoAimTank, gameObject, PhotonNetwork.player);
            }
        }else if(p == 4)
        {
            if (photonView.isMine)
            {
                currentPerk = p;
                perkTimer = 30;
                if (photonView.isMine)
                {
                    perkButtonActive = false;
                    perkButton.SetActive(false);
                }
                // The turret spawns 10 units behind the tank at a fixed height of 0.5.
                GameObject instance = PhotonNetwork.Instantiate("Turrent", new Vector3(transform.position.x, 0.5f, transform.position.z) - transform.forward * 10f, transform.rotation, 0);
                instance.GetComponent<PhotonView>().RPC("SetOwner", PhotonTargets.All, PhotonNetwork.player);
            }
        }
    }

    void SyncSkin()
    {
        if (photonView.isMine)
        {
            currentSkin = dataNode.GetCurrentSkin();
            remoteSkin = currentSkin;
            // Indexes Skins directly, so the stored index must be within the array.
            transform.Find("Mesh/Body").GetComponent<MeshRenderer>().material = Skins[currentSkin];
        }
        else
        {
            transform.Find("Mesh/Body").GetComponent<MeshRenderer>().material = Skins[remoteSkin];
        }
    }

    void SyncEmblem()
    {
        if (photonView.isMine)
        {
            currentEmblem = dataNode.GetCurrentEmblem();
            remoteEmblem = currentEmblem;
            // Indexes Emblems directly, so the stored index must be within the array.
            transform.Find("Emblem").GetComponent<MeshRenderer>().material = Emblems[currentEmblem];
        }
        else
        {
            transform.Find("Emblem").GetComponent<MeshRenderer>().material = Emblems[remoteEmblem];
        }
    }

    [PunRPC]
    void recieveSkin(int skin)
    {
        // Stores the sender's index, and SyncSkin applies it; on the owner SyncSkin reapplies the
        // DataNode value instead.
        remoteSkin = skin;
        SyncSkin();
    }

    [PunRPC]
    void recieveEmblem(int emblem)
    {
        remoteEmblem = emblem;
        SyncEmblem();
    }

    public void PauseButton()
    {
        // While paused, Fire does nothing and the controls are hidden; unpausing shows the perk
        // button again only when a perk is equipped.
        if (paused)
        {
            pauseMenu.SetActive(false);
            Joystick.SetActive(true);
            fireButton.SetActive(true);
            if (currentPerk != 0)
            {
                perkButton.SetActive(true);
            }
            paused = !paused;
        }
        else
        {
            pauseMenu.SetActive(true);
            Joystick.SetActive(false);
            fireButton.SetActive(false);
            perkButton.SetActive(false);
            paused = !paused;
        }
    }

    public void SettingsButton()
    {
        // Shows or hides the settings panel and flips the flag each time.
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

    public void ExitButton()
    {
        // Leaving the match is handled entirely by PUNManager.
        punManager.Exit();
    }
}
