/*
 * Builds in code the objects that a loaded scene and its prefabs would hold. Install first creates
 * and registers every prefab by name, then registers Build to run when scene 0 loads. Every helper
 * resolves slash-separated paths through the shared made dictionary, creating missing objects with
 * their parents and adding a component only when the object lacks one, so a path touched twice
 * yields the same object. Prefab resets made for each prefab, rooting paths at its name, and Build
 * resets it for the scene. The static shop and cards fields carry controllers from Build into the
 * later screen builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Utility;
using UnityStandardAssets.ImageEffects;

// What the engine would load from the scene file and the prefabs: the scene's objects with the game's
// classes and the fields the scene sets, and the prefabs Resources.Load / PhotonNetwork.Instantiate name.
public static class SceneSetup
{
    /// <summary>
    /// Build reads this for the server controller's base address. Install sets it, so Install must
    /// come before the scene loads.
    /// </summary>
    public static string ServerUrl;
    /// <summary>
    /// Nine ship ids, 0 to 8; ship models, upgrade rows, dock items and fleet menu items are made
    /// one per id. ShipCards gives ship 0 the cards {1, 101} and ship 8 the cards {9, 109}, and the
    /// passive pair {201, 202} forms a tenth row.
    /// </summary>
    public static readonly int[] ShipIds = Enumerable.Range(0, 9).ToArray();
    // Card ids of the upgrade screen (the game server's cards): each ship's own card and ability card, then the passive ones.
    public static int[][] ShipCards = ShipIds.Select(s => new[] { s + 1, 101 + s }).Append(new[] { 201, 202 }).ToArray();

    /// <summary>
    /// Maps paths to objects for whatever is being built. Prefab and Build replace it, so one
    /// prefab's paths never reach another prefab's objects or the scene's.
    /// </summary>
    static Dictionary<string, GameObject> made;
    /// <summary>
    /// Build sets both of these early, and Shop and Upgrades read them, so those builders must run
    /// after these lines.
    /// </summary>
    static GameShopController shop;
    static GameCardsController cards;

    public static void Install(string serverUrl)
    {
        ServerUrl = serverUrl;
        // Prefabs are made before the scene is registered, so they exist under the names that
        // Build's Resources.Load calls use.
        Prefabs();
        EngineHost.RegisterScene(0, Build);
    }

    // The object at path (made with its parents); a new object is inactive when active is false.
    static GameObject ObjectAt(string path, bool active = true)
    {
        // An existing object comes back unchanged, whatever active asks. An object meant to start
        // hidden must therefore be hidden on its first request, before any child path creates it
        // as an active parent.
        if (made.TryGetValue(path, out GameObject go)) return go;
        // GUI/Settings/sliderMusic is cut at its last slash, named sliderMusic and parented under
        // GUI/Settings, which is made recursively and always active. A path with no slash becomes
        // a root.
        int cut = path.LastIndexOf('/');
        go = new GameObject(path.Substring(cut + 1));
        // false keeps the child's local position, rotation and scale instead of its world ones.
        if (cut > 0) go.transform.SetParent(ObjectAt(path.Substring(0, cut)).transform, false);
        if (!active) go.SetActive(false);
        return made[path] = go;
    }

    static T GetOrAdd<T>(string path, bool active = true) where T : Component
    {
        GameObject go = ObjectAt(path, active);
        // GetComponent also matches subclasses, so an existing derived component satisfies T and
        // nothing is added; ProjectilePrefab depends on this.
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    /// <summary>
    /// Writes the text on every call, including the default empty string, so a second Label call on
    /// a path clears text that an earlier call set.
    /// </summary>
    static UILabel Label(string path, string text = "") { UILabel l = GetOrAdd<UILabel>(path); l.text = text; return l; }
    static UI2DSprite Sprite2D(string path) => GetOrAdd<UI2DSprite>(path);
    // A tappable sprite (NGUI buttons carry a BoxCollider).
    static UI2DSprite Btn(string path, bool active = true) { GetOrAdd<BoxCollider>(path, active); return Sprite2D(path); }
    /// <summary>
    /// Creates the object if needed and sets its local position with z 0. Called with no
    /// coordinates, it moves an existing object back to its parent's origin.
    /// </summary>
    static Transform Place(string path, float x = 0, float y = 0) { Transform t = ObjectAt(path).transform; t.localPosition = new Vector3(x, y, 0); return t; }
    /// <summary>
    /// Builds an array from f(0) to f(n-1), where the index picks each item's path or load name.
    /// </summary>
    static T[] Many<T>(int n, Func<int, T> f) => Enumerable.Range(0, n).Select(f).ToArray();
    static Sprite Sprite(string name) => Resources.Load<Sprite>(name);

    static GameObject Prefab(string name, string path = null)
    {
        // Each prefab gets a fresh dictionary whose root key is its own name, so later paths such
        // as ship1/flame hang under this prefab even when it is registered elsewhere.
        made = new Dictionary<string, GameObject>();
        GameObject go = EngineHost.CreatePrefab(name);
        made[name] = go;
        // Registers the prefab under path if one is given, otherwise under its name.
        // Resources.Load and PhotonNetwork.Instantiate look prefabs up by this string.
        EngineHost.RegisterPrefab(path ?? name, go);
        return go;
    }

    // ---------------- scene 0 ----------------
    static void Build()
    {
        // The scene gets its own dictionary, which drops the last prefab's entries, so scene paths
        // start at the scene's roots.
        made = new Dictionary<string, GameObject>();

        // Controllers
        GameController gc = GetOrAdd<GameController>("GameController");
        // Shares the GameController object with the game controller and a PhotonView, and the game
        // controller keeps a reference to it.
        ConnectionController cc = GetOrAdd<ConnectionController>("GameController");
        GetOrAdd<PhotonView>("GameController");
        cc.matchSettings = new MatchSettings();
        gc.photonConnectionController = cc;
        gc.spawnPoint1 = Place("GameController/spawnPoint1", -6, 0);
        gc.spawnPoint2 = Place("GameController/spawnPoint2", 6, 0);
        for (int i = 1; i <= 2; i++)
        {
            // Both shields are first requested inactive, so they start hidden. Each one moves to
            // its spawn point's world position, at x -6 or 6, with a radius of 3 masked to the
            // Asteroids layer.
            SpawnShield sh = GetOrAdd<SpawnShield>("GameController/spawnShield" + i, false);
            sh.transform.position = i == 1 ? gc.spawnPoint1.position : gc.spawnPoint2.position;
            sh.radius = 3;
            sh.mask = LayerMask.GetMask("Asteroids");
        }
        // These calls return the shields made in the loop, not new objects.
        gc.spawnShield1 = ObjectAt("GameController/spawnShield1");
        gc.spawnShield2 = ObjectAt("GameController/spawnShield2");

        ServerController sc = GetOrAdd<ServerController>("ServerController");
        // Null unless Install ran first.
        sc.baseUrl = ServerUrl;

        GamePlayerController gp = GetOrAdd<GamePlayerController>("GamePlayerController");
        gp.playerData = NewPlayerData();
        // Loads Ships/ship1 to Ships/ship9, the paths Prefabs registered the ship models under.
        gp.shipPrefabs = ShipIds.Select(i => Resources.Load<GameObject>("Ships/ship" + (i + 1))).ToArray();

        LocalShipDataBase db = GetOrAdd<LocalShipDataBase>("LocalShipDataBase");
        // One prefab per ProjectileTypes entry, Projectile0 to Projectile18, so each table index
        // and prefab name agree.
        db.projectilePrefabs = Enumerable.Range(0, ProjectileTypes.Length).Select(i => Resources.Load<GameObject>("Projectile" + i)).ToArray();
        db.serverShips = new List<ShipData>();

        cards = GetOrAdd<GameCardsController>("GameCardsController");
        cards.serverCards = new GameCardData[0];
        // The card ids are flattened in ShipCards order (1, 101, 2, 102 up to 9, 109, 201, 202),
        // then 10000 and 10001 follow, giving 22 sprites loaded by id. Upgrades later hands this
        // same array to the upgrade controller.
        cards.cardSprites = ShipCards.SelectMany(c => c).Concat(new[] { 10000, 10001 }).Select(i => Sprite(i.ToString())).ToArray();

        shop = GetOrAdd<GameShopController>("GameShopController");
        GetOrAdd<GameBillingController>("GameShopController").regProductsList = new VoxelBusters.NativePlugins.BillingProduct[0];
        shop.rotatingCards = new int[3];
        shop.shopCrates = new ShopCrateData[0];
        shop.buy_credits_for_crystals = new CreditsForCrystals[0];
        // Thirty sprites each, closed1 to closed30 and open1 to open30.
        shop.crateSpritesClosed = Many(30, i => Sprite("closed" + (i + 1)));
        shop.crateSpritesOpen = Many(30, i => Sprite("open" + (i + 1)));

        GetOrAdd<ProjectileController>("ProjectileController").activeProjectiles = new List<Projectile>();
        GetOrAdd<ShipTextSpawner>("ShipTextSpawner");
        GetOrAdd<FacebookController>("NativePluginsController");
        // Points the native plugins controller at the FacebookController added to its own object
        // on the line before.
        GetOrAdd<NativePluginsController>("NativePluginsController").facebookController = GetOrAdd<FacebookController>("NativePluginsController");
        GetOrAdd<AnalyticsController>("AnalyticsController");
        GetOrAdd<AudioController>("AudioController").mainAudioSource = GetOrAdd<AudioSource>("AudioController");
        GetOrAdd<AsteroidController>("AsteroidController").photonView = GetOrAdd<PhotonView>("AsteroidController");

        GamePowerUpController pu = GetOrAdd<GamePowerUpController>("GamePowerUpController");
        GetOrAdd<PhotonView>("GamePowerUpController");
        // Uses the PowerUps array order, which in Prefabs also fixes each power-up's type.
        pu.powerUpPrefabs = PowerUps.Select(n => Resources.Load<GameObject>(n)).ToArray();

        // The arena border: four walls on the Border layer, scaled with the controller's object.
        BorderController bc = GetOrAdd<BorderController>("BorderController");
        GetOrAdd<PhotonView>("BorderController");
        bc.bounceColor = Color.white; bc.freezeColor = Color.cyan; bc.burnColor = Color.red; bc.lineColor = Color.white;
        bc.borderGameObject = ObjectAt("BorderController/border");
        GetOrAdd<SpriteRenderer>("BorderController/border");
        int border = LayerMask.NameToLayer("Border");
        // With R at 15, each wall sits on one edge of a 30 by 30 square and is 32 long, reaching
        // one unit past each corner so that the walls overlap there.
        float R = 15;
        foreach (var (n, x, y, w, h) in new[] { ("top", 0f, R, 2 * R + 2, 1f), ("bottom", 0f, -R, 2 * R + 2, 1f), ("left", -R, 0f, 1f, 2 * R + 2), ("right", R, 0f, 1f, 2 * R + 2) })
        {
            Place("BorderController/border/" + n, x, y).gameObject.layer = border;
            GetOrAdd<BoxCollider2D>("BorderController/border/" + n).size = new Vector2(w, h);
        }
        // Corners run clockwise from top left, and the disabled trigger polygon copies their local
        // positions to outline the same square.
        bc.borderPoints = new[] { Place("BorderController/p0", -R, R), Place("BorderController/p1", R, R), Place("BorderController/p2", R, -R), Place("BorderController/p3", -R, -R) };
        bc.insidePoly = GetOrAdd<PolygonCollider2D>("BorderController/inside");
        bc.insidePoly.points = bc.borderPoints.Select(t => (Vector2)t.localPosition).ToArray();
        bc.insidePoly.isTrigger = true;
        bc.insidePoly.enabled = false;
        // Both walls start hidden.
        bc.fireWall = ObjectAt("BorderController/fireWall", false);
        bc.iceWall = ObjectAt("BorderController/iceWall", false);

        // Cameras
        CameraController cam = GetOrAdd<CameraController>("CameraController");
        GetOrAdd<FollowTarget>("CameraController").offset = Vector3.zero;
        cam.shakerParent = ObjectAt("CameraController/shaker");
        // Ten units back on z and tagged MainCamera; as a child of shaker it moves with that
        // object.
        cam.mainCamera = GetOrAdd<Camera>("CameraController/shaker/Main Camera");
        cam.mainCamera.transform.localPosition = new Vector3(0, 0, -10);
        cam.mainCamera.gameObject.tag = "MainCamera";
        cam.mainCamera.orthographicSize = 10;
        cam.backgroundCamera = GetOrAdd<Camera>("CameraController/Background Camera");
        GetOrAdd<TweenFOV>("CameraController/Background Camera").enabled = false;
        GetOrAdd<BlurOptimized>("CameraController/Background Camera");

        // Background makes Background/fastStars, which Gui then hands to the GUI controller, and
        // Gui also reuses the main camera made above.
        Background();
        Gui(sc, gc);
    }

    static PlayerData NewPlayerData() => new PlayerData
    {
        userName = "", password = "", email = "", cards = new CardData[0], crates = new CrateData[0],
        fleet = new ShipData[0], currentMatchFleet = new ShipData[0]
    };

    // The background and its effects.
    static void Background()
    {
        BackgroundController bg = GetOrAdd<BackgroundController>("Background");
        // Three objects, bg0 to bg2, each with a 2D sprite; the controller receives the objects.
        bg.backgrounds = Many(3, i => { Sprite2D("Background/bg" + i); return ObjectAt("Background/bg" + i); });
        // Twelve stars, star0 to star11, each a sprite with an alpha tween, and the effect
        // receives the tweens.
        GetOrAdd<BackgroundStarsEffect>("Background").stars = Many(12, i => { Sprite2D("Background/stars/star" + i); return GetOrAdd<TweenAlpha>("Background/stars/star" + i); });
        ShootingStarEffectController stars = GetOrAdd<ShootingStarEffectController>("Background");
        stars.shootingStarPrefab = Resources.Load<GameObject>("ShootingStar");
        stars.spawnRange = new Vector2(20, 20);
        GetOrAdd<Light>("Background/light");
        GetOrAdd<LightFlicker>("Background/light");
        Rotate rot = GetOrAdd<Rotate>("Background/planet");
        // Turns about the z axis at rate 5.
        rot.axis = Vector3.forward; rot.rate = 5;
        GetOrAdd<SpriteRenderer>("Background/planet");
        // The particle system must come before the Renderer request below, which is meant to find
        // the renderer already there instead of adding one.
        GetOrAdd<ParticleSystem>("Background/fastStars");
        GetOrAdd<Renderer>("Background/fastStars").sharedMaterial = new Material(Shader.Find("Particles/Additive")); // the particles' renderer
        GetOrAdd<SetRenderQueue>("Background/fastStars");
        // Orbits around the Background root.
        GetOrAdd<CFX_Demo_RotateCamera>("Background/orbit").rotationCenter = ObjectAt("Background").transform;
        GetOrAdd<Exploder.ExploderObject>("Background/rock");
        GetOrAdd<testfracture>("Background/rock");
        GetOrAdd<tempPolyCopy>("Background/rock");
        GetOrAdd<PolygonCollider2D>("Background/rock/shape").enabled = false;
    }

    /// <summary>
    /// Builds every window and HUD under GUI: shared widgets and the login and settings windows
    /// first, then MainMenu and InGame, then the practice, room, search, game-over, dock and
    /// tutorial screens.
    /// </summary>
    static void Gui(ServerController sc, GameController gc)
    {
        GUIController g = GetOrAdd<GUIController>("GUI");
        GetOrAdd<HUDRoot>("GUI");
        g.uiCamera = GetOrAdd<Camera>("GUI/UI Camera");
        // Returns the main camera that Build made, not a new one.
        g.gameCamera = GetOrAdd<Camera>("CameraController/shaker/Main Camera");
        // Both sides' HUD texts get a follow component, which starts disabled.
        foreach (string side in new[] { "player", "enemy" })
        {
            GetOrAdd<HUDText>("GUI/" + side + "HudText");
            GetOrAdd<UIFollowTarget>("GUI/" + side + "HudText").enabled = false;
        }
        g.playerHudText = GetOrAdd<HUDText>("GUI/playerHudText");
        g.enemyHudText = GetOrAdd<HUDText>("GUI/enemyHudText");
        GetOrAdd<testhudtext>("GUI/playerHudText");
        g.commentText = Label("GUI/commentText");
        g.blackOverlay = GetOrAdd<TweenAlpha>("GUI/blackOverlay");
        // Fades from fully opaque to clear once enabled; it starts disabled.
        g.blackOverlay.from = 1; g.blackOverlay.to = 0; g.blackOverlay.enabled = false;
        Sprite2D("GUI/blackOverlay");
        GetOrAdd<StartDark>("GUI/blackOverlay");
        g.loadingIndicator = Sprite2D("GUI/loadingIndicator").gameObject;
        GetOrAdd<ButtonRetryLogin>("GUI/Retry Button");

        // Sign up or play as guest (first start), and the login window
        sc.signUpOrGuestParent = ObjectAt("GUI/SignUpOrGuest", false);
        Label("GUI/SignUpOrGuest/Guest Button/label", "PLAY AS GUEST");
        Label("GUI/SignUpOrGuest/Google Button/label", "SIGN UP WITH GOOGLE");
        // Requested inactive before any of its children, so the login window starts hidden. The
        // main menu's Register button later shows this same object.
        LoginWindow lw = GetOrAdd<LoginWindow>("GUI/LoginWindow", false);
        lw.usernameInput = GetOrAdd<UIInput>("GUI/LoginWindow/usernameInput");
        lw.passwordInput = GetOrAdd<UIInput>("GUI/LoginWindow/passwordInput");
        lw.emailInput = GetOrAdd<UIInput>("GUI/LoginWindow/emailInput");
        lw.commentLabel = Label("GUI/LoginWindow/commentLabel");
        sc.loginWindow = lw;

        ConfirmationWindow cw = GetOrAdd<ConfirmationWindow>("GUI/ConfirmationWindow", false);
        cw.InfoLabel = Label("GUI/ConfirmationWindow/InfoLabel");
        Label("GUI/ConfirmationWindow/Confirm Button/label", "YES");
        Label("GUI/ConfirmationWindow/Cancel Button/label", "NO");
        g.confirmationWindow = cw;

        SettingsWindow sw = GetOrAdd<SettingsWindow>("GUI/Settings", false);
        // Each slider reports its changes to the settings window's object through the named
        // method.
        sw.sliderMusic = Slider("GUI/Settings/sliderMusic", sw.gameObject, "OnMuslicSliderChanged");
        sw.sliderSoundFX = Slider("GUI/Settings/sliderSoundFX", sw.gameObject, "OnSoundFXSliderChanged");
        g.settingsParent = sw.gameObject;
        g.settingsWindow = sw;

        MainMenu(g);
        InGame(g);

        // Hidden practice menu, whose Buttons child is created active inside it.
        g.practiceMenuParent = ObjectAt("GUI/Practice", false);
        g.practiceMenuButtonsParent = ObjectAt("GUI/Practice/Buttons");
        Label("GUI/Practice/Buttons/VsAI Button/label", "PRACTICE VS AI");
        Label("GUI/Practice/Buttons/Custom Button/label", "CUSTOM ROOM");
        // Hidden custom-room window with its room-name input and comment label.
        CustomRoomController cr = GetOrAdd<CustomRoomController>("GUI/RoomMaking", false);
        cr.roomNameInput = GetOrAdd<UIInput>("GUI/RoomMaking/roomNameInput");
        cr.commentLabel = Label("GUI/RoomMaking/commentLabel");
        g.roomMakingParent = cr.gameObject;

        SearchingOpponentGui so = GetOrAdd<SearchingOpponentGui>("GUI/Searching", false);
        so.searchingLabel = Label("GUI/Searching/searchingLabel");
        so.estTimeLabel = Label("GUI/Searching/estTimeLabel");
        g.searchingParent = so.gameObject;

        // Starts hidden, and its restart button carries RestartButton.
        g.gameOverParent = ObjectAt("GUI/GameOver", false);
        Label("GUI/GameOver/MainMenu Button/label", "MAIN MENU");
        GetOrAdd<RestartButton>("GUI/GameOver/Restart Button");
        Label("GUI/GameOver/Restart Button/label", "PLAY AGAIN");

        Dock(g);

        TutorialController tc = GetOrAdd<TutorialController>("GUI/Tutorial");
        // Step writes a step's label first, and that creates the step object as an active parent.
        // This is why every step is hidden explicitly afterwards.
        GameObject Step(string n, string text) { Label("GUI/Tutorial/" + n + "/label", text); return ObjectAt("GUI/Tutorial/" + n); }
        // Requested inactive on first touch, so the background starts hidden without the later
        // loop.
        tc.background = ObjectAt("GUI/Tutorial/background", false);
        tc.mainMenuStep1 = Step("mainMenuStep1", "Welcome, pilot! Open crates to get cards.");
        tc.mainMenuStep2 = Step("mainMenuStep2", "Upgrade your ships with cards.");
        tc.mainMenuStep3 = Step("mainMenuStep3", "Press Battle to fight.");
        tc.ingameStep1 = Step("ingameStep1", "Choose a ship for the round.");
        tc.ingameStep2 = Step("ingameStep2", "Fly with the stick, shoot with the buttons.");
        tc.ingameStep3 = Step("ingameStep3", "Destroy three enemy ships to win.");
        foreach (GameObject s in new[] { tc.mainMenuStep1, tc.mainMenuStep2, tc.mainMenuStep3, tc.ingameStep1, tc.ingameStep2, tc.ingameStep3 }) s.SetActive(false);
        g.tutorialController = tc;

        // The same particle system that Background made.
        g.fastStarsEffect = GetOrAdd<ParticleSystem>("Background/fastStars");
        GetOrAdd<ChatManager>("GUI/Chat");
        // Chat lines use the ChatText prefab registered in Prefabs.
        GetOrAdd<ChatParticipant>("GUI/Chat/participant").prefab = Resources.Load<GameObject>("ChatText");
    }

    // A window's close button (NGUI's button-activate wiring, off).
    static void Close(string window) { ButtonActivate b = GetOrAdd<ButtonActivate>(window + "/Close Button"); b.target = ObjectAt(window); b.state = false; Btn(window + "/Close Button"); }

    /// <summary>
    /// Points the slider's change callback at receiver and the named method.
    /// </summary>
    static UISlider Slider(string path, GameObject receiver, string function)
    {
        UISlider s = GetOrAdd<UISlider>(path);
        s.eventReceiver = receiver; s.functionName = function;
        return s;
    }

    /// <summary>
    /// Builds GUI/MainMenu: the header labels, three tab buttons with their screens, the battle
    /// screen's crate slots and the unlock window, then the shop, upgrade and score board screens.
    /// </summary>
    static void MainMenu(GUIController g)
    {
        const string M = "GUI/MainMenu";
        MainMenuController mm = GetOrAdd<MainMenuController>(M);
        g.mainMenuParent = mm.gameObject;
        mm.usernameLabel = Label(M + "/Header/username");
        mm.creditsAmountLabel = Label(M + "/Header/credits");
        mm.crystalsAmountLabel = Label(M + "/Header/crystals");
        mm.rankLabel = Label(M + "/Header/rank");
        g.labelUsername = Label(M + "/Profile/labelUsername");
        g.labelRank = Label(M + "/Profile/labelRank");
        // These are the same objects as the credits and crystals labels, and Place resets their
        // local position to zero.
        mm.creditTargetLocation = Place(M + "/Header/credits");
        mm.crystalTargetLocation = Place(M + "/Header/crystals");
        // state keeps its default of true, so a click shows the login window.
        GetOrAdd<ButtonActivate>(M + "/Register Button").target = ObjectAt("GUI/LoginWindow");
        Label(M + "/Register Button/label", "REGISTER");
        // The first request for GUI/ScoreBoard, so the score board is created here, hidden;
        // ScoreBoard later fills this same object.
        GetOrAdd<ButtonActivate>(M + "/HighScores Button").target = ObjectAt("GUI/ScoreBoard", false);
        Label(M + "/HighScores Button/label", "HIGH SCORES");

        // Each tab is a button with a box collider and a 2D sprite, and only the battle screen
        // starts visible.
        mm.battleSelection = Btn(M + "/Tabs/Battle");
        mm.shopSelection = Btn(M + "/Tabs/Shop");
        mm.upgradeSelection = Btn(M + "/Tabs/Upgrade");
        mm.selectedSprite = Sprite("tab_selected");
        mm.unselectedSprite = Sprite("tab_unselected");
        mm.battleScreen = ObjectAt(M + "/Battle");
        mm.shopScreen = ObjectAt(M + "/Shop", false);
        mm.upgradeScreen = ObjectAt(M + "/Upgrade", false);
        mm.hudTextMainMenu = GetOrAdd<HUDText>(M + "/hudText");
        mm.openCargoPrefab = Resources.Load<GameObject>("OpenCargo");
        // Both templates start hidden and carry the same sound name.
        mm.resourceCreditsPrefab = ResourceTemplate(M + "/Resources/credit", "Glitched Coin to Bank 1");
        mm.resourceCrystalPrefab = ResourceTemplate(M + "/Resources/crystal", "Glitched Coin to Bank 1");

        // Battle screen: play buttons and the crate slots
        Label(M + "/Battle/Play Button/label", "BATTLE");
        Label(M + "/Battle/Practice Button/label", "PRACTICE");
        Label(M + "/Battle/Dock Button/label", "DOCK");
        // Four shop-style slots, CrateSlot0 to CrateSlot3, get type and price labels; the daily
        // and wins slots get neither.
        mm.crateSlots = Many(4, i => Slot<CrateSlot>(M + "/Battle/CrateSlot" + i, true));
        mm.dailyCrate = Slot<CrateSlot>(M + "/Battle/DailyCrate", false);
        mm.winsCrate = Slot<CrateSlotWins>(M + "/Battle/WinsCrate", false);
        mm.winsCrate.winsAmountLabel = Label(M + "/Battle/WinsCrate/winsAmount", "0/5");

        const string U = M + "/UnlockCargo";
        // Hidden unlock window whose label fields are bound by name below.
        UnlockCargo uc = GetOrAdd<UnlockCargo>(U, false);
        uc.crateImage = Sprite2D(U + "/crateImage");
        uc.buttonImage = Btn(U + "/Button");
        // Each name must be a public field of UnlockCargo, or GetField returns null and SetValue
        // throws. openOrUnlockLabel and costLabel sit under the button, so costLabel binds
        // UnlockCargo/Button/costLabel while timerLabel binds UnlockCargo/timerLabel.
        foreach (string f in new[] { "crystalsAmountLabel", "creditsAmountLabel", "upgradesAmountLabel", "descriptionLabel", "timerLabel", "openOrUnlockLabel", "costLabel", "statusLabel", "cargoNameLabel" })
            typeof(UnlockCargo).GetField(f).SetValue(uc, Label(U + (f == "openOrUnlockLabel" || f == "costLabel" ? "/Button/" : "/") + f));
        uc.tween = GetOrAdd<TweenPosition>(U);
        // Once enabled, slides in from 1000 units below over 0.3 seconds.
        uc.tween.from = new Vector3(0, -1000, 0); uc.tween.duration = 0.3f; uc.tween.enabled = false;
        mm.unlockCargo = uc;

        // Shop and Upgrades read the static shop and cards fields that Build set.
        Shop(M + "/Shop");
        Upgrades(M + "/Upgrade");
        ScoreBoard();
    }

    /// <summary>
    /// A hidden object with a sprite, an Animation and the clips bounce0 and bounce1, returned as
    /// the template object.
    /// </summary>
    static GameObject ResourceTemplate(string path, string sound)
    {
        ResourceEffect re = GetOrAdd<ResourceEffect>(path, false);
        Sprite2D(path);
        re.bounceAnimation = GetOrAdd<Animation>(path);
        re.clips = Many(2, i => Resources.Load<AnimationClip>("bounce" + i));
        re.audioClipName = sound;
        return re.gameObject;
    }

    static T Slot<T>(string p, bool shopCrate) where T : CrateSlot
    {
        T s = GetOrAdd<T>(p);
        GetOrAdd<BoxCollider>(p);
        s.crateImage = Sprite2D(p + "/crateImage");
        // parentImage is the slot's own object, which holds a 2D sprite besides the slot
        // component.
        s.parentImage = Sprite2D(p);
        s.buttonImage = Sprite2D(p + "/botStuff/button");
        s.botStuff = ObjectAt(p + "/botStuff");
        s.uiGlow = Sprite2D(p + "/glow").gameObject;
        s.timerLabel = Label(p + (p.EndsWith("DailyCrate") ? "/timer" : "/botStuff/timer")); // the daily crate's timer shows while botStuff is hidden
        s.unlockOrOpenLabel = Label(p + "/botStuff/button/label");
        if (shopCrate)
        {
            s.crateTypeLabel = Label(p + "/crateType");
            s.priceLabel = Label(p + "/botStuff/button/price");
        }
        s.glowParticles = GetOrAdd<ParticleSystem>(p + "/glowParticles");
        s.appearAnimation = GetOrAdd<Animation>(p);
        s.appearParticles = GetOrAdd<ParticleSystem>(p + "/appearParticles");
        return s;
    }

    // Shop: rotating cards, crates, credits for crystals, crystals for money, and the buy windows.
    static void Shop(string P)
    {
        // One pass builds five crystal items, four crates (i up to 3) and three credit and card
        // items (i up to 2). The continues cut the shorter rows, so i = 3 makes only Crystals3 and
        // Crate3, and i = 4 makes only Crystals4.
        for (int i = 0; i < 5; i++)
        {
            GameShopItemCrystals crystals = ShopItem<GameShopItemCrystals>(P + "/Crystals" + i);
            crystals.shop_crystals_id = i;
            // Product ids run from crystals1 to crystals5 for ids 0 to 4.
            crystals.productIdentifier = "crystals" + (i + 1);
            if (i > 3) continue;
            GameShopItemCrate crate = ShopItem<GameShopItemCrate>(P + "/Crate" + i);
            crate.shop_crate_id = i;
            crate.crateImage = Sprite2D(P + "/Crate" + i + "/image");
            if (i > 2) continue;
            ShopItem<GameShopItemCredits>(P + "/Credits" + i).shop_credits_id = i;
            GameShopItemCard card = ShopItem<GameShopItemCard>(P + "/Card" + i);
            card.rotating_card_id = i;
            card.mainImage = Sprite2D(P + "/Card" + i + "/image");
            card.level_bar_fill = Sprite2D(P + "/Card" + i + "/levelBar");
            card.labelLevel = Label(P + "/Card" + i + "/level");
            card.labelPoints = Label(P + "/Card" + i + "/points");
        }

        string B = P + "/CardBuyShips";
        CardBuyShips cbs = GetOrAdd<CardBuyShips>(B, false);
        // The card face gets the full Card layout under CardBuyShips/card, which also serves as
        // the buy tween's parent.
        cbs.sellingCard = Card<Card>(B + "/card");
        cbs.buttons = new[] { Btn(B + "/Buy1"), Btn(B + "/Buy10") };
        cbs.cost_for_1_label = Label(B + "/Buy1/cost");
        cbs.cost_for_100_label = Label(B + "/Buy10/cost");
        cbs.buyTweenParent = ObjectAt(B + "/card");
        shop.cardBuyShips = cbs;

        B = P + "/CardBuyShopItem";
        CardBuyShopIem cbi = GetOrAdd<CardBuyShopIem>(B, false);
        // Sprite sets are loaded by name: credits0 to credits2, crystals0 to crystals4, crate0 to
        // crate2.
        cbi.creditsAmountSprites = Many(3, i => Sprite("credits" + i));
        cbi.crystalsAmountSprites = Many(5, i => Sprite("crystals" + i));
        cbi.crateTypeSprites = Many(3, i => Sprite("crate" + i));
        cbi.nameLabel = Label(B + "/name");
        cbi.costLabel = Label(B + "/Button/cost");
        cbi.currencyTypeImage = Sprite2D(B + "/Button/currency");
        cbi.shopItemImage = Sprite2D(B + "/image");
        cbi.buttonImage = Btn(B + "/Button");
        shop.cardBuyShopItem = cbi;

        B = P + "/CardBuyCrate";
        CardBuyCrate cbc = GetOrAdd<CardBuyCrate>(B, false);
        cbc.crate_type_label = Label(B + "/type");
        cbc.credits_amount_label = Label(B + "/credits");
        cbc.cards_amount_label = Label(B + "/cards");
        cbc.cost_label = Label(B + "/Button/cost");
        cbc.cargoSprites = new Sprite[0];
        cbc.cargoImage = Sprite2D(B + "/image");
        cbc.buyButtonImage = Btn(B + "/Button");
        cbc.buyButtonCollider = GetOrAdd<BoxCollider>(B + "/Button");
        shop.cardBuyCrate = cbc;
        // Each buy window gets a close button that hides it; each window was first created hidden
        // above.
        foreach (string w in new[] { "CardBuyShips", "CardBuyShopItem", "CardBuyCrate" }) Close(P + "/" + w);
    }

    static T ShopItem<T>(string p) where T : GameShopItem
    {
        // Adds T, then the name, buy button and price pieces that every shop row shares.
        T it = GetOrAdd<T>(p);
        it.nameLabel = Label(p + "/name");
        it.buyButtonImage = Btn(p + "/BuyButton");
        it.priceLabel = Label(p + "/BuyButton/price");
        // The greyed twin of the buy button that only plays the "can't" sound.
        GetOrAdd<BoxCollider>(p + "/BuyButton/disabled sound");
        GetOrAdd<UIWidget>(p + "/BuyButton/disabled sound");
        GetOrAdd<DisabledSoundButton>(p + "/BuyButton/disabled sound");
        return it;
    }

    // A card face with its labels (shop, upgrade info, crate opening).
    static C Card<C>(string p, bool active = true) where C : Card
    {
        // The active state applies only if p is new.
        C c = GetOrAdd<C>(p, active);
        c.cardImage = Sprite2D(p + "/image");
        c.level_fill_bar = Sprite2D(p + "/levelBar");
        c.mainNameLabel = Label(p + "/name");
        c.featureLabel = Label(p + "/feature");
        c.lvlParent = ObjectAt(p + "/lvl");
        c.levelLabel = Label(p + "/lvl/level");
        c.levelPointsLabel = Label(p + "/lvl/points");
        c.costLabel = Label(p + "/UpgradeButton/cost");
        c.buttonUpgradeImage = Btn(p + "/UpgradeButton");
        c.lvlUpGlow = GetOrAdd<TweenAlpha>(p + "/glow");
        Sprite2D(p + "/glow");
        c.labelCurrencyAmount = Label(p + "/currencyAmount");
        c.upgradeRing = GetOrAdd<ParticleSystem>(p + "/ring");
        // Three star particle systems, star0 to star2.
        c.stars = Many(3, i => GetOrAdd<ParticleSystem>(p + "/star" + i));
        return c;
    }

    static void Upgrades(string P)
    {
        // Must run after Build sets cards, because the sprites come from there.
        GameUpgradesController uc = GetOrAdd<GameUpgradesController>(P);
        uc.cardImageSprites = cards.cardSprites;
        uc.selectedSprite = Sprite2D(P + "/selected").transform;
        var upgrades = new List<Upgrade>();
        // Ten rows come from ShipCards. Rows 0 to 8 go under Cards/Ship0 to Ship8 and the passive
        // row goes under Cards/Passive, so ship 2's card 3 lands at Upgrade/Cards/Ship2/3.
        for (int s = 0; s < ShipCards.Length; s++)
            foreach (int id in ShipCards[s])
            {
                string u = P + "/Cards/" + (s < ShipIds.Length ? "Ship" + s : "Passive") + "/" + id;
                Upgrade up = GetOrAdd<Upgrade>(u);
                GetOrAdd<BoxCollider>(u);
                up.normalBack = Sprite2D(u + "/normalBack");
                up.upgradeBack = Sprite2D(u + "/upgradeBack");
                up.labelUpgradeOrInfo = Label(u + "/upgradeBack/label");
                up.mainImage = Sprite2D(u + "/image");
                up.level_bar_fill = Sprite2D(u + "/levelBar");
                up.labelLevel = Label(u + "/level");
                up.labelPoints = Label(u + "/points");
                upgrades.Add(up);
            }
        // One selection per ship, each pointing at the Cards/ShipN object made in the loop above,
        // which holds that ship's two upgrades.
        uc.shipSelections = ShipIds.Select(s =>
        {
            string p = P + "/Ships/Ship" + s;
            UpgradeShipSelection sel = GetOrAdd<UpgradeShipSelection>(p);
            GetOrAdd<BoxCollider>(p);
            sel.shipId = s;
            sel.shipImage = Sprite2D(p + "/image");
            sel.shipUpgradesParent = ObjectAt(P + "/Cards/Ship" + s);
            return sel;
        }).ToArray();
        // The upgrade controller gets the upgrades as an array, and the cards controller gets the
        // list object itself.
        uc.allUpgrades = upgrades.ToArray();
        cards.allUpgrades = upgrades;
        cards.allShipSelections = uc.shipSelections.ToList();

        // Created hidden before its close button is added, so it stays hidden.
        uc.cardShipInfo = Card<CardShipInfo>(P + "/CardShipInfo", false);
        // Thirteen labels bound by field name, each at CardShipInfo/ followed by that name.
        foreach (string f in new[] { "description", "hp", "hpAdd", "hpRegen", "hpRegenAdd", "energy", "energyAdd", "energyRegen", "energyRegenAdd", "acceleration", "accelerationAdd", "maxSpeed", "maxSpeedAdd" })
            typeof(CardShipInfo).GetField(f).SetValue(uc.cardShipInfo, Label(P + "/CardShipInfo/" + f));
        string I = P + "/CardAbilityInfo";
        Close(P + "/CardShipInfo"); Close(I);
        uc.cardAbilityInfo = Card<CardAbilityInfo>(I, false);
        uc.cardAbilityInfo.description = Label(I + "/description");
        GetOrAdd<UIGrid>(I + "/grid");
        // Each stat row (its value and next-level add) sits in the grid.
        foreach (string f in new[] { "damage", "range", "speed", "duration", "cooldown" })
        {
            // damage binds CardAbilityInfo/grid/damageRow/damage, and damageAdd binds
            // grid/damageRow/damageAdd.
            typeof(CardAbilityInfo).GetField(f).SetValue(uc.cardAbilityInfo, Label(I + "/grid/" + f + "Row/" + f));
            typeof(CardAbilityInfo).GetField(f + "Add").SetValue(uc.cardAbilityInfo, Label(I + "/grid/" + f + "Row/" + f + "Add"));
        }
    }

    static void ScoreBoard()
    {
        // MainMenu already created this object hidden, and the existing object comes back
        // unchanged.
        ScoreBoardWindow sb = GetOrAdd<ScoreBoardWindow>("GUI/ScoreBoard", false);
        HighScoreItem Item(string p)
        {
            HighScoreItem h = GetOrAdd<HighScoreItem>(p);
            h.labelPosition = Label(p + "/position"); h.labelUsername = Label(p + "/username"); h.labelRank = Label(p + "/rank");
            return h;
        }
        // Ten rows, Item0 to Item9, plus a separate row for the player, each with position,
        // username and rank labels.
        sb.scoreItems = Many(10, i => Item("GUI/ScoreBoard/Items/Item" + i));
        sb.playerScoreItem = Item("GUI/ScoreBoard/Player");
    }

    static void Dock(GUIController g)
    {
        // Hidden on creation; it holds nine available-ship items and three fleet slots indexed 0
        // to 2.
        DockMenuController d = GetOrAdd<DockMenuController>("GUI/Dock", false);
        g.dockParent = d.gameObject;
        d.availableShipsMenuItems = ShipIds.Select(i => MenuItem<AvailableShipsMenuItemDock>("GUI/Dock/Ships/Ship" + i)).ToArray();
        d.myFleetMenuItems = Many(3, i => { var f = MenuItem<FleetMenuItem>("GUI/Dock/Fleet/Fleet" + i); f.index = i; return f; });
        d.shipSprite = GetOrAdd<UITexture>("GUI/Dock/shipSprite");
        d.shipName = Label("GUI/Dock/shipName");
        d.shipDescription = Label("GUI/Dock/shipDescription");
    }

    /// <summary>
    /// Each item gets a UISprite and a box collider on its own object, plus a ShipData with empty
    /// strings, so a fresh item has data before a ship is assigned.
    /// </summary>
    static M MenuItem<M>(string p) where M : GameMenuItem
    {
        M m = GetOrAdd<M>(p);
        GetOrAdd<UISprite>(p);
        GetOrAdd<BoxCollider>(p);
        m.shipSprite = GetOrAdd<UITexture>(p + "/shipSprite");
        m.shipData = new ShipData { name = "", description = "", prefabName = "" };
        return m;
    }

    static void InGame(GUIController g)
    {
        const string H = "GUI/InGameHud";
        // Active at load, as GUIController.Init looks up the HP sliders' labels (hidden by the first menu).
        g.inGameHudParent = ObjectAt(H);
        g.playerHudsParent = ObjectAt(H + "/playerHuds");
        // Bound by field name; the two whose names end in Hp also get a label child.
        foreach (string s in new[] { "playerHp", "playerEnergy", "enemyHp", "enemyHenergy" })
        {
            typeof(GUIController).GetField(s).SetValue(g, GetOrAdd<UISlider>(H + "/playerHuds/" + s));
            if (s.EndsWith("Hp")) Label(H + "/playerHuds/" + s + "/label");
        }
        g.playerShipTextue = GetOrAdd<UITexture>(H + "/playerHuds/playerShip");
        g.enemyShipTexture = GetOrAdd<UITexture>(H + "/playerHuds/enemyShip");
        g.labelPlayerUsername = Label(H + "/playerHuds/playerName");
        g.labelOpponentUsername = Label(H + "/playerHuds/opponentName");
        g.playerScore = Label(H + "/scores/playerScore");
        g.enemyScore = Label(H + "/scores/enemyScore");
        g.pingLabel = Label(H + "/pingLabel");
        g.gameTimerParent = ObjectAt(H + "/timer");
        g.timerLabel = Label(H + "/timer/timerLabel");
        g.joystick = GetOrAdd<UltimateJoystick>(H + "/joystick").gameObject;
        g.shootButtonsParent = ObjectAt(H + "/shootButtons");
        g.shootButtonSmall = GetOrAdd<ShootButtonSmall>(H + "/shootButtons/shootButtonSmall");
        g.shootButtonBig = GetOrAdd<ShootButtonBig>(H + "/shootButtons/shootButtonBig");
        // Both shoot buttons get a collider and a sprite after their components.
        Btn(H + "/shootButtons/shootButtonSmall"); Btn(H + "/shootButtons/shootButtonBig");
        // The emote panel opens from its button and slides back once an emote is said.
        GetOrAdd<TweenPosition>(H + "/Emotes", false).enabled = false;
        GetOrAdd<ButtonActivate>(H + "/Emote Button").target = ObjectAt(H + "/Emotes");
        // Four emote buttons, Emote0 to Emote3, labeled in this order.
        string[] emotes = { "Hi!", "Good game", "Oops", "Wow!" };
        for (int i = 0; i < emotes.Length; i++)
        {
            GetOrAdd<EmoteButton>(H + "/Emotes/Emote" + i);
            Btn(H + "/Emotes/Emote" + i);
            Label(H + "/Emotes/Emote" + i + "/label", emotes[i]);
        }

        // The ship choice between rounds
        const string F = "GUI/FleetMenu";
        // The fleet menu object itself is active; its content sits under child.
        InGameFleetMenuController fm = GetOrAdd<InGameFleetMenuController>(F);
        fm.child = ObjectAt(F + "/child");
        fm.availableShipsMenuItems = ShipIds.Select(i => MenuItem<AvailableShipsMenuItem>(F + "/child/Ships/Ship" + i)).ToArray();
        fm.randomSelectionItem = MenuItem<AvailableShipsMenuItemRandom>(F + "/child/Random");
        // The random choice gets id -1, outside the ship ids 0 to 8.
        fm.randomSelectionItem.shipData.id = -1;
        fm.selectedShipNameLabel = Label(F + "/child/selectedName");
        fm.selectedShipDescriptionLabel = Label(F + "/child/selectedDescription");
        fm.selectedShipTexture = GetOrAdd<UITexture>(F + "/child/selectedTexture");
        fm.player1Label = Label(F + "/child/player1");
        fm.player2Label = Label(F + "/child/player2");

        GetOrAdd<PlayerEmoteController>("GUI/PlayerEmoteController");
    }

    // ---------------- prefabs ----------------
    static readonly string[] PowerUps = { "PowerUpHeal", "PowerUpDamage", "PowerUpEnergy", "PowerUpBonus" };

    // Which projectile code each index of LocalShipDataBase's table runs.
    static readonly Type[] ProjectileTypes =
    {
        typeof(Projectile), typeof(ProjectileGuided), typeof(Projectile), typeof(ProjectileMachineGun), typeof(ProjectileRay),
        typeof(ProjectileClusterBomb), typeof(ProjectileShield), typeof(ProjectileTeleport), typeof(ProjectileShortRandomRay),
        typeof(ProjectileBallOfSteel), typeof(ProjectileHealSelf), typeof(ProjectileSpeedBoost), typeof(ProjectileMine),
        typeof(ProjectileHook), typeof(ProjectileFlamer), typeof(ProjectileDOT), typeof(ProjectileInvisibility),
        typeof(ProjectileMachineGun), typeof(ProjectileRayLongFast)
    };

    /// <summary>
    /// Registers every prefab in turn. Each Prefab call switches made to that prefab, so the
    /// GetOrAdd calls that follow, up to the next Prefab call, build that prefab.
    /// </summary>
    static void Prefabs()
    {
        int shipsLayer = LayerMask.NameToLayer("Ships"), asteroidsLayer = LayerMask.NameToLayer("Asteroids");
        // Two ship prefabs: PlayerShip1 tagged Player and Offline_AI tagged Enemy. They differ
        // only in isAI and the AIMovement that only the AI gets.
        foreach (bool ai in new[] { false, true })
        {
            string n = ai ? "Offline_AI" : "PlayerShip1";
            GameObject go = Prefab(n);
            go.layer = shipsLayer;
            go.tag = ai ? "Enemy" : "Player";
            GetOrAdd<Rigidbody2D>(n);
            GetOrAdd<PolygonCollider2D>(n);
            GetOrAdd<PhotonView>(n);
            GetOrAdd<PhotonTransformView>(n);
            GameShipController sh = GetOrAdd<GameShipController>(n);
            sh.isAI = ai;
            sh.shipData = new ShipData();
            sh.pivots1 = new List<Transform>(); sh.pivots2 = new List<Transform>();
            sh.isPlayerIndicatorParticles = GetOrAdd<ParticleSystem>(n + "/indicator");
            if (ai) GetOrAdd<AIMovement>(n);
        }

        // The ship models: a sprite, its outline, the shot pivots and the engine flame.
        foreach (int i in ShipIds)
        {
            string n = "ship" + (i + 1);
            // Keyed in made as shipN but registered as Ships/shipN, the path that Build loads.
            Prefab(n, "Ships/" + n);
            GetOrAdd<SpriteRenderer>(n);
            // The outline reaches past the 1.5 of the ship's border probe, so a ship flown into a wall touches it.
            GetOrAdd<PolygonCollider2D>(n).points = new[] { new Vector2(0, 1.8f), new Vector2(1.5f, -1.2f), new Vector2(-1.5f, -1.2f) };
            // Even indexes get one centered pivot1, odd ones two at x -0.5 and 0.5. The second is
            // requested as pivot1 with a trailing space so that made creates a separate child,
            // then renamed, so ship2 (i = 1) ends up with two children named pivot1.
            if (i % 2 == 0) Place(n + "/pivot1", 0, 1.3f);
            else { Place(n + "/pivot1", -0.5f, 1.2f); Place(n + "/pivot1 ", 0.5f, 1.2f).name = "pivot1"; }
            // pivot2 sits 1.4 ahead, and the flame sits one unit behind with its sprite child.
            Place(n + "/pivot2", 0, 1.4f);
            Place(n + "/flame", 0, -1);
            GetOrAdd<SpriteRenderer>(n + "/flame/sprite");
        }

        // The ProjectileTypes entry at index i becomes the prefab named Projectile followed by i.
        for (int i = 0; i < ProjectileTypes.Length; i++) ProjectilePrefab(i);

        // A machine gun burst's single bullet
        Prefab("machine gun bullet");
        // Id 3 is the ProjectileMachineGun entry in ProjectileTypes.
        Shot<ProjectileMachineGunSingle>("machine gun bullet", 3).effect = ObjectAt("machine gun bullet/effect").transform;
        GetOrAdd<ParticleSystem>("machine gun bullet/effect");

        for (int i = 1; i <= 15; i++)
        {
            string n = "asteroid_" + i;
            Prefab(n).layer = asteroidsLayer;
            GetOrAdd<SpriteRenderer>(n);
            // i % 3 binds first: asteroid_1 gets 1.25, asteroid_2 gets 1.5 and asteroid_3 gets
            // 1.0, and the pattern repeats.
            GetOrAdd<CircleCollider2D>(n).radius = 1 + i % 3 * 0.25f;
            // Three crack renderers, of which only crack0 starts enabled.
            GetOrAdd<Asteroid>(n).cracks = Many(3, c => { SpriteRenderer r = GetOrAdd<SpriteRenderer>(n + "/crack" + c); r.enabled = c == 0; return r; });
        }

        for (int i = 0; i < PowerUps.Length; i++)
        {
            Prefab(PowerUps[i]);
            GetOrAdd<SpriteRenderer>(PowerUps[i]);
            GamePowerUp p = GetOrAdd<GamePowerUp>(PowerUps[i]);
            // The enum value follows array position, so PowerUpHeal gets value 0 and PowerUpBonus
            // value 3.
            p.type = (GamePowerUp.Type)i;
            p.triggerCollider = GetOrAdd<CircleCollider2D>(PowerUps[i]);
            p.triggerCollider.isTrigger = true;
            Rotate r = GetOrAdd<Rotate>(PowerUps[i]);
            r.axis = Vector3.forward; r.rate = 90;
        }

        Prefab("PlayerEmote");
        GetOrAdd<UIFollowTarget>("PlayerEmote");
        Label("PlayerEmote/label");
        Prefab("selection cover");
        Sprite2D("selection cover");
        Prefab("Engine Trail Particle System");
        GetOrAdd<ParticleSystem>("Engine Trail Particle System");
        Prefab("ChatText");
        GetOrAdd<HUDText>("ChatText/text");
        Prefab("ShootingStar");
        GetOrAdd<ShootingStarEffect>("ShootingStar");
        GetOrAdd<ParticleSystem>("ShootingStar");
        GetOrAdd<CFX_AutoStopLoopedEffect>("ShootingStar");
        GetOrAdd<CFX_Demo_Translate>("ShootingStar").speed = 10;
        // The explosions: particles that stop, turned at random, and go away by themselves.
        foreach (string n in new[] { "Big Bang", "explosion_big_0", "laser_explosion_big_0", "fireExplosionBase", "FireworksEffect" })
        {
            Prefab(n);
            GetOrAdd<ParticleSystem>(n);
            GetOrAdd<CFX_AutoStopLoopedEffect>(n);
            GetOrAdd<CFX_Demo_RandomDir>(n);
            // Only FireworksEffect keeps unParent off.
            GetOrAdd<OnEnableDestroyAndUnparent>(n).unParent = n != "FireworksEffect";
        }

        // OpenCargo is the last prefab, so made holds its entries until Build replaces them.
        OpenCargo();
    }

    /// <summary>
    /// Fills the shared projectile setup: the data id, an AI press range of 1 to 3, a body, a 0.3
    /// circle unless another 2D collider is present, and the sprite renderer as its only renderer.
    /// </summary>
    static P Shot<P>(string n, int id) where P : Projectile
    {
        P p = GetOrAdd<P>(n);
        p.projectileData = new ProjectileData { id = id };
        p.AiPressRandomRange = new Vector2(1, 3);
        GetOrAdd<Rigidbody2D>(n);
        if (ObjectAt(n).GetComponent<Collider2D>() == null && !(p is ProjectileSpeedBoost)) GetOrAdd<CircleCollider2D>(n).radius = 0.3f; // the boost rides on its ship, with no outline of its own
        p.renderers = new Renderer[] { GetOrAdd<SpriteRenderer>(n) };
        return p;
    }

    static void ProjectilePrefab(int i)
    {
        string n = "Projectile" + i;
        Prefab(n);
        GetOrAdd<PhotonView>(n);
        // Index 6, the ProjectileShield entry, gets a radius-2 collider on the Ships layer, tagged
        // Shield, before Shot runs, so Shot's collider check skips the 0.3 circle.
        if (i == 6) { GetOrAdd<CircleCollider2D>(n).radius = 2; ObjectAt(n).layer = LayerMask.NameToLayer("Ships"); ObjectAt(n).tag = "Shield"; }
        // Adds the table's type. Shot below finds this component through GetOrAdd<Projectile>,
        // because GetComponent matches subclasses, so Shot configures this component instead of
        // adding a plain one.
        Projectile p = (Projectile)ObjectAt(n).AddComponent(ProjectileTypes[i]);
        p.projectileData = new ProjectileData { id = i };
        Shot<Projectile>(n, i);
        Transform Child(string c, float y = 0) => Place(n + "/" + c, 0, y);
        // The first matching case wins. Both machine-gun indexes, 3 and 17, reach the last case,
        // and only 17 uses pivots.
        switch (p)
        {
            case ProjectileFlamer f:
                f.theRay = Child("ray");
                // Three ends, 5 units ahead, at x -1, 0 and 1.
                f.lineCastEnds = Many(3, k => Place(n + "/end" + k, k - 1, 5));
                break;
            case ProjectileRay r: r.theRay = Child("ray", 1.2f); GetOrAdd<SpriteRenderer>(n + "/ray"); break; // the beam starts 1.2 ahead, past the ship's nose
            case ProjectileGuided g:
                g.trail = GetOrAdd<SpriteRenderer>(n + "/trail");
                GetOrAdd<PhotonTransformView>(n);
                break;
            case ProjectileClusterBomb c:
                c.bombRenderer = GetOrAdd<SpriteRenderer>(n);
                // Six children at 60-degree steps on a circle of radius 0.5: k 0 sits at (0, 0.5)
                // and k 1 at about (0.43, 0.25). Each child gets a cluster projectile with id 5,
                // the ClusterBomb index. The bomb renderer is the sprite renderer that Shot added.
                c.clusters = Many(6, k => { Place(n + "/" + k, Mathf.Sin(k * Mathf.PI / 3) * 0.5f, Mathf.Cos(k * Mathf.PI / 3) * 0.5f); return Shot<ProjectileClusterSingle>(n + "/" + k, 5); });
                break;
            case ProjectileShortRandomRay s:
                // from sits at the origin and to one unit ahead, and the line drawer spans the
                // two.
                s.from = Child("from"); s.to = Child("to", 1);
                VectorLineDrawer v = GetOrAdd<VectorLineDrawer>(n + "/line");
                GetOrAdd<LineRenderer>(n + "/line");
                v.start = s.from; v.end = s.to;
                break;
            case ProjectileBallOfSteel b:
                GetOrAdd<ParticleScaler>(n + "/ball");
                GetOrAdd<ParticleScalerRuntime>(n + "/ball");
                GetOrAdd<ParticleSystem>(n + "/ball");
                break;
            case ProjectileHook h:
                GetOrAdd<PhotonTransformView>(n);
                // The chain base, hook and target all start at the prefab's origin.
                h.chainBase = Child("chainBase"); h.theHook = Child("hook"); h.target = Child("target");
                break;
            case ProjectileDOT d: d.projectileParent = ObjectAt(n + "/projectile"); d.dotParent = ObjectAt(n + "/dot"); break;
            // Both rays start hidden.
            case ProjectileRayLongFast l: l.thinRay = ObjectAt(n + "/thinRay", false); l.fatRay = ObjectAt(n + "/fatRay", false); break;
            case ProjectileMachineGun m: m.usePivots = i == 17; break;
        }
    }

    // The crate-opening effect and the card it shows.
    static void OpenCargo()
    {
        const string C = "OpenCargo";
        Prefab(C);
        OpenEffect e = GetOrAdd<OpenEffect>(C);
        GetOrAdd<OpenCargoAppear>(C);
        GetOrAdd<BoxCollider>(C);
        e.flashes = Many(2, i => GetOrAdd<ParticleSystem>(C + "/flash" + i));
        e.bigLights = GetOrAdd<ParticleSystem>(C + "/bigLights");
        e.holyRings = GetOrAdd<ParticleSystem>(C + "/holyRings");
        // The particles, the rays and the four open animations start hidden.
        e.particlesParent = ObjectAt(C + "/particles", false);
        e.raysParent = ObjectAt(C + "/rays", false);
        e.openAnim1_1 = ObjectAt(C + "/anim1_1", false); e.openAnim1_2 = ObjectAt(C + "/anim1_2", false);
        e.openAnim2_1 = ObjectAt(C + "/anim2_1", false); e.openAnim2_2 = ObjectAt(C + "/anim2_2", false);
        e.crate = ObjectAt(C + "/crate");
        e.crateOpen = Sprite2D(C + "/crate/open");
        // Sprite2D creates the open sprite active, so it is hidden afterwards; the closed sprite
        // stays shown.
        e.crateOpen.gameObject.SetActive(false);
        e.crateClosed = Sprite2D(C + "/crate/closed");
        e.card = Card<Card>(C + "/card");
        e.cardWidget = GetOrAdd<UIWidget>(C + "/card");
        // The card starts fully transparent.
        e.cardWidget.alpha = 0;
        e.line1left = Sprite2D(C + "/lines/1left"); e.line1right = Sprite2D(C + "/lines/1right");
        e.line2left = Sprite2D(C + "/lines/2left"); e.line2right = Sprite2D(C + "/lines/2right");
        e.linesAnimation = GetOrAdd<Animation>(C + "/lines");
        e.amountOfSameCardsLabel = Label(C + "/amountOfSame");
        // Five cardsLeft entries named 1 to 5, each with a label; the array holds the entries
        // themselves.
        e.amountOfCardsInCrates = Many(5, i => { Label(C + "/cardsLeft/" + (i + 1) + "/label"); return ObjectAt(C + "/cardsLeft/" + (i + 1)); });
        // Sounds open0 to open3.
        e.openSounds = Many(4, i => Resources.Load<AudioClip>("open" + i));
        e.crateData = new CrateData();
        e.cardsInCrate = new CardInCrate[0];
    }
}

// NGUI's button-activate wiring (a button that shows a window).
public class ButtonActivate : MonoBehaviour
{
    public GameObject target;
    public bool state = true;
    /// <summary>
    /// A click sets the target's active state to state: true shows the target, as the Register
    /// button does, and Close sets it to false to hide a window.
    /// </summary>
    void OnClick() { target.SetActive(state); }
}

// The OpenCargo prefab's appear animation, whose event starts the crate-opening intro once the effect is shown.
public class OpenCargoAppear : MonoBehaviour
{
    /// <summary>
    /// Runs when an instance starts and calls the OpenEffect on the same object, which the
    /// OpenCargo prefab adds alongside this component.
    /// </summary>
    void Start() { GetComponent<OpenEffect>().OnOpenCrate(); }
}
