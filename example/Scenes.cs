// The host's part that Unity's editor would hold: the scenes and prefabs, with the objects, names, tags,
// components and inspector values the scripts look up. Art is a blank placeholder (a named material, a small mesh).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene and prefab in code when asked. Register stores the builders by name in
/// Device's tables, and each builder creates the named objects, tags and inspector values the
/// scripts look up.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Device.Scenes["Menu"] = MenuScene;
        // A loading scene is just a LoadingScene object whose sceneName is the next scene, plus a
        // "Loading..." label.
        Device.Scenes["LoadMain"] = () => Loading("Main");
        Device.Scenes["Main"] = MainScene;
        Device.Scenes["LoadMenu"] = () => Loading("Menu");
        // k is copied inside the loop. A lambda that captured t would see 4, its value after the
        // loop, in every prefab.
        for (int t = 0; t < 4; t++) { int k = t; Device.Prefabs["Tank" + k] = () => TankPrefab(k); }
        Device.Prefabs["Laser"] = Laser;
        // The sound objects differ only in their destroy time: 2 s for MissleSound and 3 s for
        // Explosion, which also gets art and a ParticleSystem.
        Device.Prefabs["MissleSound"] = () => Sound("MissleSound", 2);
        Device.Prefabs["Explosion"] = () => Art(Sound("Explosion", 3), "Explosion", typeof(ParticleSystem));
        Device.Prefabs["Tripmine"] = Tripmine;
        Device.Prefabs["Heat Missle"] = HeatMissle;
        Device.Prefabs["Turrent"] = Turret;
        // Each pickup names the RPC it calls and the amount it passes: 25 health or 100 money.
        // Osleurium passes 0.
        Device.Prefabs["Health Pickup"] = () => Pickup("Health Pickup", "AddHealth", 25);
        Device.Prefabs["Money Pickup"] = () => Pickup("Money Pickup", "AddPoints", 100);
        Device.Prefabs["Osleurium Pickup"] = () => Pickup("Osleurium Pickup", "AddOsleurium", 0);
    }

    // ---- helpers ----
    static GameObject Go(GameObject parent, string name, params Type[] comps)
    {
        var g = new GameObject(name, comps);
        if (parent) g.transform.SetParent(parent.transform, false);
        return g;
    }
    /// <summary>
    /// RectTransform is added first, ahead of the other components, so the object is built as a UI
    /// object.
    /// </summary>
    static GameObject Ui(GameObject parent, string name, params Type[] comps) => Go(parent, name, comps.Prepend(typeof(RectTransform)).ToArray());
    static RectTransform Rect(GameObject g) => (RectTransform)g.transform;
    /// <summary>
    /// Sets the local position and returns the object, so calls can be chained.
    /// </summary>
    static GameObject At(GameObject g, float x, float y, float z) { g.transform.localPosition = new Vector3(x, y, z); return g; }
    static GameObject Off(GameObject g) { g.SetActive(false); return g; }
    static GameObject Tag(GameObject g, string tag) { g.tag = tag; return g; }
    static Text Label(GameObject parent, string name, string text = "")
    {
        var t = Ui(parent, name, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }
    static RectTransform Bar(GameObject parent, string name) => Rect(Ui(parent, name, typeof(Image)));
    static Material Mat(string name) => new Material(name);
    /// <summary>
    /// Mats("Skin", 5) gives materials Skin0 through Skin4.
    /// </summary>
    static Material[] Mats(string name, int n) => Enumerable.Range(0, n).Select(i => Mat(name + i)).ToArray();
    static AudioClip Click() => new AudioClip("click");
    static Mesh Cube(string name)
    {
        var m = new Mesh { name = name };
        // The three low bits of i pick each corner. i = 5 (binary 101) gives (1, 0, 1) - 0.5 =
        // (0.5, -0.5, 0.5). The eight corners form a unit cube centred on the origin, and show
        // reports it as "8 vertices".
        m.vertices = Enumerable.Range(0, 8).Select(i => new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1) - new Vector3(0.5f, 0.5f, 0.5f)).ToArray();
        return m;
    }
    // placeholder art: a small mesh and a named material (plus the given components)
    static GameObject Art(GameObject g, string material, params Type[] comps)
    {
        // The mesh takes the material's name.
        g.AddComponent<MeshFilter>().mesh = Cube(material);
        g.AddComponent<MeshRenderer>().material = Mat(material);
        foreach (var c in comps) g.AddComponent(c);
        return g;
    }
    /// <summary>
    /// PhotonView comes first on every networked object, and networked objects are always built at
    /// the root.
    /// </summary>
    static GameObject Net(string name, params Type[] comps) => Go(null, name, comps.Prepend(typeof(PhotonView)).ToArray());

    // ---- scenes ----
    static void Loading(string next)
    {
        Go(null, "Loading", typeof(LoadingScene)).GetComponent<LoadingScene>().sceneName = next;
        Label(Ui(null, "Canvas"), "loadingText", "Loading...");
    }

    /// <summary>
    /// Builds the lobby: a camera platform, four showroom tanks, and a Menu component wired to its
    /// panels. The title, labels and customizePanel start active, the other panels inactive.
    /// </summary>
    static void MenuScene()
    {
        Go(null, "Terrain", typeof(Terrain));
        var platform = Go(null, "CameraPlatform", typeof(CameraControl));
        var cc = platform.GetComponent<CameraControl>();
        // PC and Android drag speeds are both 10.
        cc.pcDragSpeed = cc.androidDragSpeed = 10;
        // The camera is a child of the platform at local (0, 3, -10), tagged MainCamera.
        var cam = At(Tag(Go(platform, "Main Camera", typeof(Camera), typeof(AudioListener)), "MainCamera"), 0, 3, -10);
        var skins = Mats("Skin", 5); var emblems = Mats("Emblem", 4);
        // The showroom tanks are named Tank0 to Tank3, each with a Mesh/Body in Skin0 and an
        // Emblem.
        for (int t = 0; t < 4; t++)
        {
            var tank = Go(null, "Tank" + t);
            Art(Go(Go(tank, "Mesh"), "Body"), "Skin0");
            Art(Go(tank, "Emblem"), "Emblem0");
        }
        var menuGo = Go(null, "Menu", typeof(Menu), typeof(AudioSource));
        var canvas = Ui(null, "Canvas");
        // Creates an inactive UI child of the canvas and returns its RectTransform.
        RectTransform Panel(string name, params Type[] c) => Rect(Off(Ui(canvas, name, c)));
        var m = menuGo.GetComponent<Menu>();
        m.buttonSound = Click();
        m.camera = platform; m.mainCamera = cam;
        m.titleScreen = Label(canvas, "titleScreen", "HOVER TANKS").gameObject;
        m.playerCountText = Label(canvas, "playerCountText");
        m.moneyText = Label(canvas, "moneyText");
        m.infoText = Label(canvas, "infoText");
        m.backButton = Off(Ui(canvas, "backButton", typeof(Button))).GetComponent<Button>();
        m.mainPanel = Panel("mainPanel"); m.loginPanel = Panel("loginPanel"); m.registerPanel = Panel("registerPanel");
        Label(m.mainPanel.gameObject, "signInText", "Sign in");
        // customizePanel is built without Panel, so it starts active.
        m.customizePanel = Rect(Ui(canvas, "customizePanel", typeof(AudioSource), typeof(TankCustomization)));
        m.storagePanel = Panel("storagePanel"); m.boostPanel = Panel("boostPanel"); m.skinPanel = Panel("skinPanel");
        m.emblemPanel = Panel("emblemPanel"); m.perkPanel = Panel("perkPanel"); m.settingsPanel = Panel("settingsPanel");
        m.iapPanel = Panel("iapPanel"); m.battlePanel = Panel("battlePanel");
        Label(m.iapPanel.gameObject, "title", "Store"); Label(m.battlePanel.gameObject, "title", "Finding a battle...");
        m.buyStoragePanel = Panel("buyStoragePanel", typeof(AudioSource), typeof(BuyTank));
        m.buyBoostPanel = Panel("buyBoostPanel", typeof(AudioSource), typeof(BuyBoost));
        m.buySkinPanel = Panel("buySkinPanel", typeof(AudioSource), typeof(BuySkin));
        m.buyPerkPanel = Panel("buyPerkPanel", typeof(AudioSource), typeof(BuyPerk));
        m.buyEmblemPanel = Panel("buyEmblemPanel", typeof(AudioSource), typeof(BuyEmblem));

        // TankCustomization shares the Menu's panels and the same skin and emblem materials as the
        // showroom.
        var tc = m.customizePanel.GetComponent<TankCustomization>();
        tc.lobbyManager = menuGo; tc.buttonSound = Click(); tc.Skins = skins; tc.Emblems = emblems;
        tc.customizePanel = m.customizePanel; tc.storagePanel = m.storagePanel; tc.boostPanel = m.boostPanel;
        tc.skinPanel = m.skinPanel; tc.emblemPanel = m.emblemPanel; tc.perkPanel = m.perkPanel;
        tc.buyTankPanel = m.buyStoragePanel; tc.buySkinPanel = m.buySkinPanel; tc.buyEmblemPanel = m.buyEmblemPanel;
        tc.buyBoostPanel = m.buyBoostPanel; tc.buyPerkPanel = m.buyPerkPanel;
        var b = m.boostPanel.gameObject;
        // Each stat gets a label, a bar and a plus text, in the order armor, speed, reload,
        // damage.
        tc.armorText = Label(b, "armorText", "Armor"); tc.armorBar = Bar(b, "armorBar"); tc.armorPlusText = Label(b, "armorPlusText");
        tc.speedText = Label(b, "speedText", "Speed"); tc.speedBar = Bar(b, "speedBar"); tc.speedPlusText = Label(b, "speedPlusText");
        tc.reloadText = Label(b, "reloadText", "Reload"); tc.reloadBar = Bar(b, "reloadBar"); tc.reloadPlusText = Label(b, "reloadPlusText");
        tc.damageText = Label(b, "damageText", "Damage"); tc.damageBar = Bar(b, "damageBar"); tc.damagePlusText = Label(b, "damagePlusText");

        // the five buy screens share lobbyManager, iapPanel, the price and the three balances
        void Shop(RectTransform p, Action<GameObject, Text, Text, Text, Text> fill)
        {
            var g = p.gameObject;
            // Every shop gets four new labels, passed to fill in this order: amountText,
            // moneyText, osleuriumText, fuelText.
            fill(g, Label(g, "amountText"), Label(g, "moneyText"), Label(g, "osleuriumText"), Label(g, "fuelText"));
        }
        Shop(m.buyStoragePanel, (g, a, mo, o, f) => { var s = g.GetComponent<BuyTank>(); s.lobbyManager = menuGo; s.iapPanel = m.iapPanel; s.buttonSound = Click(); s.amountText = a; s.moneyText = mo; s.osleuriumText = o; s.fuelText = f; });
        Shop(m.buySkinPanel, (g, a, mo, o, f) => { var s = g.GetComponent<BuySkin>(); s.lobbyManager = menuGo; s.iapPanel = m.iapPanel; s.buttonSound = Click(); s.amountText = a; s.moneyText = mo; s.osleuriumText = o; s.fuelText = f; });
        Shop(m.buyPerkPanel, (g, a, mo, o, f) => { var s = g.GetComponent<BuyPerk>(); s.lobbyManager = menuGo; s.iapPanel = m.iapPanel; s.buttonSound = Click(); s.amountText = a; s.moneyText = mo; s.osleuriumText = o; s.fuelText = f; });
        // One emblem price for each of the four emblems: 500, 1000, 1500, 2000.
        Shop(m.buyEmblemPanel, (g, a, mo, o, f) => { var s = g.GetComponent<BuyEmblem>(); s.lobbyManager = menuGo; s.iapPanel = m.iapPanel; s.buttonSound = Click(); s.amountText = a; s.moneyText = mo; s.osleuriumText = o; s.fuelText = f; s.emblemAmount = new[] { 500, 1000, 1500, 2000 }; });
        Shop(m.buyBoostPanel, (g, a, mo, o, f) =>
        {
            var s = g.GetComponent<BuyBoost>(); s.lobbyManager = menuGo; s.iapPanel = m.iapPanel; s.buttonSound = Click(); s.amountText = a; s.moneyText = mo; s.osleuriumText = o; s.fuelText = f;
            // Only the boost shop gets its own buy button and its own set of stat bars.
            s.buyButton = Ui(g, "buyButton", typeof(Button));
            s.armorText = Label(g, "armorText", "Armor"); s.armorBar = Bar(g, "armorBar"); s.armorPlusText = Label(g, "armorPlusText");
            s.speedText = Label(g, "speedText", "Speed"); s.speedBar = Bar(g, "speedBar"); s.speedPlusText = Label(g, "speedPlusText");
            s.reloadText = Label(g, "reloadText", "Reload"); s.reloadBar = Bar(g, "reloadBar"); s.reloadPlusText = Label(g, "reloadPlusText");
            s.damageText = Label(g, "damageText", "Damage"); s.damageBar = Bar(g, "damageBar"); s.damagePlusText = Label(g, "damagePlusText");
        });
    }

    /// <summary>
    /// Builds the battle map: ground, four spawn points, an aerial camera, the network manager with
    /// its HUD, and the props.
    /// </summary>
    static void MainScene()
    {
        // flat ground: a large box whose top is at y = 0
        var ground = At(Go(null, "Terrain", typeof(Terrain), typeof(BoxCollider)), 0, -5, 0);
        // The box is centred at y = -5 and is 10 tall, so its top sits at y = 0.
        ground.GetComponent<BoxCollider>().size = new Vector3(2000, 10, 2000);
        // Four spawn points, 40 m from the centre on each axis, each 1.5 above the ground.
        var spots = new[] { new Vector3(0, 1.5f, -40), new Vector3(0, 1.5f, 40), new Vector3(-40, 1.5f, 0), new Vector3(40, 1.5f, 0) };
        for (int i = 0; i < spots.Length; i++)
        {
            var sp = Tag(At(Go(null, "Spawnpoint" + i, typeof(SpawnPoint)), spots[i].x, spots[i].y, spots[i].z), "Spawnpoint");
            // Each spawn point faces the centre. (0, 1.5, -40) looks along +z, for yaw 0, and (40,
            // 1.5, 0) looks along -x, for yaw 270.
            sp.transform.rotation = Quaternion.LookRotation(new Vector3(-spots[i].x, 0, -spots[i].z));
            sp.GetComponent<SpawnPoint>().radius = 5;
        }
        var aerial = Tag(At(Go(null, "Aerial Camera", typeof(Camera), typeof(AudioListener)), 0, 80, -80), "MainCamera");
        // The camera looks along (0, -80, 80) from (0, 80, -80), straight at the origin, 45° down.
        aerial.transform.rotation = Quaternion.LookRotation(new Vector3(0, -80, 80));
        Go(null, "adManager", typeof(adManager));

        var nm = Net("Network Manager", typeof(PUNManager));
        var pm = nm.GetComponent<PUNManager>();
        // The room is "HoverTanks" with at most 10 players and currentTime 180.
        pm.roomName = "HoverTanks"; pm.maxPlayers = 10; pm.currentTime = 180;
        // Each array holds five entries, one for each of Slot0 to Slot4 built below; no entries
        // are filled here.
        pm.alphaPanelNameText = new Text[5]; pm.omegaPanelNameText = new Text[5];
        pm.alphaPanelScoreText = new Text[5]; pm.omegaPanelScoreText = new Text[5];
        var canvas = Ui(nm, "Canvas");
        var top = Ui(canvas, "TopPanel");
        Label(top, "respawnText"); Label(top, "timeText");
        // Each respawn button carries a child label named "text".
        Label(Ui(canvas, "respawnOsleriumButton", typeof(Button)), "text", "Respawn (1 osleurium)");
        Label(Ui(canvas, "respawnAdButton", typeof(Button)), "text", "Respawn (watch an ad)");
        var score = Ui(canvas, "ScorePanel");
        foreach (var team in new[] { "AlphaPanel", "OmegaPanel" })
        {
            var p = Ui(score, team);
            Label(p, "Title");
            for (int i = 0; i < 5; i++) { var slot = Ui(p, "Slot" + i); Label(slot, "playerText"); Label(slot, "scoreText"); }
        }

        // the map's props, merged by MeshCombine
        var props = Art(Go(null, "Props"), "Rock", typeof(MeshCombine));
        At(Art(Go(props, "Rock0"), "Rock"), 20, 0, 20);
        At(Art(Go(props, "Rock1"), "Rock"), -20, 0, -20);
    }

    // ---- prefabs ----
    static GameObject TankPrefab(int t)
    {
        var root = Tag(Net("Tank" + t, typeof(Rigidbody), typeof(BoxCollider), typeof(Tank)), "Player");
        // The collider is 3 wide, 1.5 tall and 4 long.
        root.GetComponent<BoxCollider>().size = new Vector3(3, 1.5f, 4);
        var rb = root.GetComponent<Rigidbody>();
        rb.mass = 100; rb.drag = 1.5f; rb.angularDrag = 4;
        var tank = root.GetComponent<Tank>();
        tank.isMobileGame = true;
        tank.rotationSpeed = 1500; tank.hoverForce = 1000; tank.hoverHeight = 2; tank.downForce = 300;
        // health starts equal to maxHealth, 100.
        tank.maxHealth = tank.health = 100; tank.maxDistance = 150; tank.autoAimAngle = 20; tank.damage = 10; tank.missleTime = 1;
        tank.Skins = Mats("Skin", 5); tank.Emblems = Mats("Emblem", 4);
        // hover points: 0 front-left, 1 front-right, 2 back-right, 3 back-left
        float[] hx = { -1.2f, 1.2f, 1.2f, -1.2f }, hz = { 1.6f, 1.6f, -1.6f, -1.6f };
        // The hover points sit 0.5 below the root, at ±1.2 in x and ±1.6 in z.
        for (int i = 0; i < 4; i++) At(Go(root, "hoverPoint" + i), hx[i], -0.5f, hz[i]);
        At(Art(Go(root, "healthBar"), "HealthBar"), 0, 2, 0);
        // The bullet and laser points sit 2.2 ahead, just past the collider's 2 m half-length.
        At(Go(root, "bulletPoint"), 0, 0.5f, 2.2f);
        At(Go(root, "laserPoint0"), -1, 0.5f, 2.2f);
        At(Go(root, "laserPoint1"), 1, 0.5f, 2.2f);
        At(Go(root, "userName", typeof(TextMesh)), 0, 2.5f, 0);
        Go(root, "hoverAudio", typeof(AudioSource));
        // The minimap camera sits 100 above the tank.
        At(Go(root, "miniMapCamera", typeof(Camera)), 0, 100, 0);
        foreach (var icon in new[] { "currentIcon", "sameIcon", "oppositeIcon", "crossHair", "forceField" }) Art(Go(root, icon), icon);
        foreach (var p in new[] { "leftThrustParticle", "rightThrustParticle", "hoverParticle" }) Go(root, p, typeof(ParticleSystem));
        Art(Go(Go(root, "Mesh"), "Body"), "Skin0");
        At(Art(Go(root, "Emblem"), "Emblem0"), 0, 0.8f, 0);

        // the tank's camera and its HUD (Tank.Start unparents it)
        var cam = Tag(At(Go(root, "Camera", typeof(Camera), typeof(AudioListener), typeof(TankCamera)), 0, 4.7f, -9.35f), "Camera");
        var canvas = Ui(cam, "Canvas");
        var top = Ui(canvas, "TopPanel");
        Label(top, "alphaScore"); Label(top, "omegaScore"); Label(top, "timeText");
        Bar(Ui(top, "Health"), "healthBar");
        var stick = Rect(Ui(canvas, "bottomJoystick", typeof(Image), typeof(VirtualJoystick)));
        // Centred at (150, 150) and 200 square, so the joystick spans 50 to 250 on both axes.
        stick.position = new Vector3(150, 150, 0); stick.sizeDelta = new Vector2(200, 200);
        Ui(canvas, "fireButton", typeof(Button));
        Ui(canvas, "perkButton", typeof(Button));
        Label(canvas, "infoText");
        var pause = Ui(canvas, "PausePanel");
        Label(pause, "title", "Paused"); Ui(pause, "settingsButton", typeof(Button)); Ui(pause, "exitButton", typeof(Button));
        var settings = Ui(canvas, "SettingsPanel");
        // The slider's path is
        // SettingsPanel/GraphicsPanel1/Viewport/Content/sensitivityText/Slider.
        var slider = Rect(Ui(Label(Ui(Ui(Ui(settings, "GraphicsPanel1"), "Viewport"), "Content"), "sensitivityText", "Sensitivity").gameObject, "Slider", typeof(Slider)));
        // Centred at x 400 with width 300, so Game.Drag maps x from 250 to 550 onto values 0 to 1.
        slider.position = new Vector3(400, 240, 0); slider.sizeDelta = new Vector2(300, 40);
        return root;
    }

    static GameObject Sound(string name, float time)
    {
        // destroyTime is the given time, and audioSource is the object's own AudioSource.
        var g = Net(name, typeof(AudioSource), typeof(MissleAudio));
        var a = g.GetComponent<MissleAudio>();
        a.destroyTime = time; a.audioSource = g.GetComponent<AudioSource>();
        return g;
    }

    static GameObject Laser()
    {
        var g = Art(Net("Laser", typeof(Laser), typeof(BoxCollider)), "Laser");
        // A trigger collider. At speed 150 and a 0.5 s life, a laser covers 75 m.
        g.GetComponent<BoxCollider>().isTrigger = true;
        var l = g.GetComponent<Laser>(); l.speed = 150; l.destroyTime = 0.5f;
        return g;
    }

    static GameObject Tripmine()
    {
        var g = Art(Net("Tripmine", typeof(TripMine), typeof(BoxCollider)), "Tripmine");
        g.GetComponent<BoxCollider>().isTrigger = true;
        // A trigger collider with a checkTime of 1.
        g.GetComponent<TripMine>().checkTime = 1;
        return g;
    }

    static GameObject HeatMissle()
    {
        var g = Art(Net("Heat Missle", typeof(HeatMissle)), "HeatMissle");
        // At speed 40 with a 10 s life, a missile can fly 400 m.
        var h = g.GetComponent<HeatMissle>(); h.speed = 40; h.damage = 50; h.lifeTime = 10;
        return g;
    }

    static GameObject Turret()
    {
        var g = Art(Net("Turrent", typeof(Turrent)), "Turret");
        g.GetComponent<Turrent>().damage = 10;
        // The Gun child sits 1 above the root, and its bulletPoint sits 1 ahead of the gun.
        At(Go(At(Art(Go(g, "Gun"), "Gun"), 0, 1, 0), "bulletPoint"), 0, 0, 1);
        return g;
    }

    static GameObject Pickup(string name, string rpc, int amount)
    {
        var g = Art(Net(name, typeof(Pickup)), name);
        // The pickup's radius is 4. Its material is named after the pickup.
        var p = g.GetComponent<Pickup>(); p.rpcName = rpc; p.amount = amount; p.radius = 4;
        return g;
    }
}
