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
    public static string ServerUrl;
    public static readonly int[] ShipIds = Enumerable.Range(0, 9).ToArray();
    // Card ids of the upgrade screen (the game server's cards): each ship's own card and ability card, then the passive ones.
    public static int[][] ShipCards = ShipIds.Select(s => new[] { s + 1, 101 + s }).Append(new[] { 201, 202 }).ToArray();

    static Dictionary<string, GameObject> made;
    static GameShopController shop;
    static GameCardsController cards;

    public static void Install(string serverUrl)
    {
        ServerUrl = serverUrl;
        Prefabs();
        EngineHost.RegisterScene(0, Build);
    }

    // The object at path (made with its parents); a new object is inactive when active is false.
    static GameObject O(string path, bool active = true)
    {
        if (made.TryGetValue(path, out GameObject go)) return go;
        int cut = path.LastIndexOf('/');
        go = new GameObject(path.Substring(cut + 1));
        if (cut > 0) go.transform.SetParent(O(path.Substring(0, cut)).transform, false);
        if (!active) go.SetActive(false);
        return made[path] = go;
    }

    static T A<T>(string path, bool active = true) where T : Component
    {
        GameObject go = O(path, active);
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    static UILabel L(string path, string text = "") { UILabel l = A<UILabel>(path); l.text = text; return l; }
    static UI2DSprite S(string path) => A<UI2DSprite>(path);
    // A tappable sprite (NGUI buttons carry a BoxCollider).
    static UI2DSprite Btn(string path, bool active = true) { A<BoxCollider>(path, active); return S(path); }
    static Transform T(string path, float x = 0, float y = 0) { Transform t = O(path).transform; t.localPosition = new Vector3(x, y, 0); return t; }
    static T[] Many<T>(int n, Func<int, T> f) => Enumerable.Range(0, n).Select(f).ToArray();
    static Sprite Sprite(string name) => Resources.Load<Sprite>(name);

    static GameObject Prefab(string name, string path = null)
    {
        made = new Dictionary<string, GameObject>();
        GameObject go = EngineHost.CreatePrefab(name);
        made[name] = go;
        EngineHost.RegisterPrefab(path ?? name, go);
        return go;
    }

    // ---------------- scene 0 ----------------
    static void Build()
    {
        made = new Dictionary<string, GameObject>();

        // Controllers
        GameController gc = A<GameController>("GameController");
        ConnectionController cc = A<ConnectionController>("GameController");
        A<PhotonView>("GameController");
        cc.matchSettings = new MatchSettings();
        gc.photonConnectionController = cc;
        gc.spawnPoint1 = T("GameController/spawnPoint1", -6, 0);
        gc.spawnPoint2 = T("GameController/spawnPoint2", 6, 0);
        for (int i = 1; i <= 2; i++)
        {
            SpawnShield sh = A<SpawnShield>("GameController/spawnShield" + i, false);
            sh.transform.position = i == 1 ? gc.spawnPoint1.position : gc.spawnPoint2.position;
            sh.radius = 3;
            sh.mask = LayerMask.GetMask("Asteroids");
        }
        gc.spawnShield1 = O("GameController/spawnShield1");
        gc.spawnShield2 = O("GameController/spawnShield2");

        ServerController sc = A<ServerController>("ServerController");
        sc.baseUrl = ServerUrl;

        GamePlayerController gp = A<GamePlayerController>("GamePlayerController");
        gp.playerData = NewPlayerData();
        gp.shipPrefabs = ShipIds.Select(i => Resources.Load<GameObject>("Ships/ship" + (i + 1))).ToArray();

        LocalShipDataBase db = A<LocalShipDataBase>("LocalShipDataBase");
        db.projectilePrefabs = Enumerable.Range(0, 19).Select(i => Resources.Load<GameObject>("Projectile" + i)).ToArray();
        db.serverShips = new List<ShipData>();

        cards = A<GameCardsController>("GameCardsController");
        cards.serverCards = new GameCardData[0];
        cards.cardSprites = ShipCards.SelectMany(c => c).Concat(new[] { 10000, 10001 }).Select(i => Sprite(i.ToString())).ToArray();

        shop = A<GameShopController>("GameShopController");
        A<GameBillingController>("GameShopController").regProductsList = new VoxelBusters.NativePlugins.BillingProduct[0];
        shop.rotatingCards = new int[3];
        shop.shopCrates = new ShopCrateData[0];
        shop.buy_credits_for_crystals = new CreditsForCrystals[0];
        shop.crateSpritesClosed = Many(30, i => Sprite("closed" + (i + 1)));
        shop.crateSpritesOpen = Many(30, i => Sprite("open" + (i + 1)));

        A<ProjectileController>("ProjectileController").activeProjectiles = new List<Projectile>();
        A<ShipTextSpawner>("ShipTextSpawner");
        A<FacebookController>("NativePluginsController");
        A<NativePluginsController>("NativePluginsController").facebookController = A<FacebookController>("NativePluginsController");
        A<AnalyticsController>("AnalyticsController");
        A<AudioController>("AudioController").mainAudioSource = A<AudioSource>("AudioController");
        A<AsteroidController>("AsteroidController").photonView = A<PhotonView>("AsteroidController");

        GamePowerUpController pu = A<GamePowerUpController>("GamePowerUpController");
        A<PhotonView>("GamePowerUpController");
        pu.powerUpPrefabs = PowerUps.Select(n => Resources.Load<GameObject>(n)).ToArray();

        // The arena border: four walls on the Border layer, scaled with the controller's object.
        BorderController bc = A<BorderController>("BorderController");
        A<PhotonView>("BorderController");
        bc.bounceColor = Color.white; bc.freezeColor = Color.cyan; bc.burnColor = Color.red; bc.lineColor = Color.white;
        bc.borderGameObject = O("BorderController/border");
        A<SpriteRenderer>("BorderController/border");
        int border = LayerMask.NameToLayer("Border");
        float R = 15;
        foreach (var (n, x, y, w, h) in new[] { ("top", 0f, R, 2 * R + 2, 1f), ("bottom", 0f, -R, 2 * R + 2, 1f), ("left", -R, 0f, 1f, 2 * R + 2), ("right", R, 0f, 1f, 2 * R + 2) })
        {
            T("BorderController/border/" + n, x, y).gameObject.layer = border;
            A<BoxCollider2D>("BorderController/border/" + n).size = new Vector2(w, h);
        }
        bc.borderPoints = new[] { T("BorderController/p0", -R, R), T("BorderController/p1", R, R), T("BorderController/p2", R, -R), T("BorderController/p3", -R, -R) };
        bc.insidePoly = A<PolygonCollider2D>("BorderController/inside");
        bc.insidePoly.points = bc.borderPoints.Select(t => (Vector2)t.localPosition).ToArray();
        bc.insidePoly.isTrigger = true;
        bc.insidePoly.enabled = false;
        bc.fireWall = O("BorderController/fireWall", false);
        bc.iceWall = O("BorderController/iceWall", false);

        // Cameras
        CameraController cam = A<CameraController>("CameraController");
        A<FollowTarget>("CameraController").offset = Vector3.zero;
        cam.shakerParent = O("CameraController/shaker");
        cam.mainCamera = A<Camera>("CameraController/shaker/Main Camera");
        cam.mainCamera.transform.localPosition = new Vector3(0, 0, -10);
        cam.mainCamera.gameObject.tag = "MainCamera";
        cam.mainCamera.orthographicSize = 10;
        cam.backgroundCamera = A<Camera>("CameraController/Background Camera");
        A<TweenFOV>("CameraController/Background Camera").enabled = false;
        A<BlurOptimized>("CameraController/Background Camera");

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
        BackgroundController bg = A<BackgroundController>("Background");
        bg.backgrounds = Many(3, i => { S("Background/bg" + i); return O("Background/bg" + i); });
        A<BackgroundStarsEffect>("Background").stars = Many(12, i => { S("Background/stars/star" + i); return A<TweenAlpha>("Background/stars/star" + i); });
        ShootingStarEffectController stars = A<ShootingStarEffectController>("Background");
        stars.shootingStarPrefab = Resources.Load<GameObject>("ShootingStar");
        stars.spawnRange = new Vector2(20, 20);
        A<Light>("Background/light");
        A<LightFlicker>("Background/light");
        Rotate rot = A<Rotate>("Background/planet");
        rot.axis = Vector3.forward; rot.rate = 5;
        A<SpriteRenderer>("Background/planet");
        A<ParticleSystem>("Background/fastStars");
        A<Renderer>("Background/fastStars").sharedMaterial = new Material(Shader.Find("Particles/Additive")); // the particles' renderer
        A<SetRenderQueue>("Background/fastStars");
        A<CFX_Demo_RotateCamera>("Background/orbit").rotationCenter = O("Background").transform;
        A<Exploder.ExploderObject>("Background/rock");
        A<testfracture>("Background/rock");
        A<tempPolyCopy>("Background/rock");
        A<PolygonCollider2D>("Background/rock/shape").enabled = false;
    }

    static void Gui(ServerController sc, GameController gc)
    {
        GUIController g = A<GUIController>("GUI");
        A<HUDRoot>("GUI");
        g.uiCamera = A<Camera>("GUI/UI Camera");
        g.gameCamera = A<Camera>("CameraController/shaker/Main Camera");
        foreach (string side in new[] { "player", "enemy" })
        {
            A<HUDText>("GUI/" + side + "HudText");
            A<UIFollowTarget>("GUI/" + side + "HudText").enabled = false;
        }
        g.playerHudText = A<HUDText>("GUI/playerHudText");
        g.enemyHudText = A<HUDText>("GUI/enemyHudText");
        A<testhudtext>("GUI/playerHudText");
        g.commentText = L("GUI/commentText");
        g.blackOverlay = A<TweenAlpha>("GUI/blackOverlay");
        g.blackOverlay.from = 1; g.blackOverlay.to = 0; g.blackOverlay.enabled = false;
        S("GUI/blackOverlay");
        A<StartDark>("GUI/blackOverlay");
        g.loadingIndicator = S("GUI/loadingIndicator").gameObject;
        A<ButtonRetryLogin>("GUI/Retry Button");

        // Sign up or play as guest (first start), and the login window
        sc.signUpOrGuestParent = O("GUI/SignUpOrGuest", false);
        L("GUI/SignUpOrGuest/Guest Button/label", "PLAY AS GUEST");
        L("GUI/SignUpOrGuest/Google Button/label", "SIGN UP WITH GOOGLE");
        LoginWindow lw = A<LoginWindow>("GUI/LoginWindow", false);
        lw.usernameInput = A<UIInput>("GUI/LoginWindow/usernameInput");
        lw.passwordInput = A<UIInput>("GUI/LoginWindow/passwordInput");
        lw.emailInput = A<UIInput>("GUI/LoginWindow/emailInput");
        lw.commentLabel = L("GUI/LoginWindow/commentLabel");
        sc.loginWindow = lw;

        ConfirmationWindow cw = A<ConfirmationWindow>("GUI/ConfirmationWindow", false);
        cw.InfoLabel = L("GUI/ConfirmationWindow/InfoLabel");
        L("GUI/ConfirmationWindow/Confirm Button/label", "YES");
        L("GUI/ConfirmationWindow/Cancel Button/label", "NO");
        g.confirmationWindow = cw;

        SettingsWindow sw = A<SettingsWindow>("GUI/Settings", false);
        sw.sliderMusic = Slider("GUI/Settings/sliderMusic", sw.gameObject, "OnMuslicSliderChanged");
        sw.sliderSoundFX = Slider("GUI/Settings/sliderSoundFX", sw.gameObject, "OnSoundFXSliderChanged");
        g.settingsParent = sw.gameObject;
        g.settingsWindow = sw;

        MainMenu(g);
        InGame(g);

        g.practiceMenuParent = O("GUI/Practice", false);
        g.practiceMenuButtonsParent = O("GUI/Practice/Buttons");
        L("GUI/Practice/Buttons/VsAI Button/label", "PRACTICE VS AI");
        L("GUI/Practice/Buttons/Custom Button/label", "CUSTOM ROOM");
        CustomRoomController cr = A<CustomRoomController>("GUI/RoomMaking", false);
        cr.roomNameInput = A<UIInput>("GUI/RoomMaking/roomNameInput");
        cr.commentLabel = L("GUI/RoomMaking/commentLabel");
        g.roomMakingParent = cr.gameObject;

        SearchingOpponentGui so = A<SearchingOpponentGui>("GUI/Searching", false);
        so.searchingLabel = L("GUI/Searching/searchingLabel");
        so.estTimeLabel = L("GUI/Searching/estTimeLabel");
        g.searchingParent = so.gameObject;

        g.gameOverParent = O("GUI/GameOver", false);
        L("GUI/GameOver/MainMenu Button/label", "MAIN MENU");
        A<RestartButton>("GUI/GameOver/Restart Button");
        L("GUI/GameOver/Restart Button/label", "PLAY AGAIN");

        Dock(g);

        TutorialController tc = A<TutorialController>("GUI/Tutorial");
        GameObject Step(string n, string text) { L("GUI/Tutorial/" + n + "/label", text); return O("GUI/Tutorial/" + n); }
        tc.background = O("GUI/Tutorial/background", false);
        tc.mainMenuStep1 = Step("mainMenuStep1", "Welcome, pilot! Open crates to get cards.");
        tc.mainMenuStep2 = Step("mainMenuStep2", "Upgrade your ships with cards.");
        tc.mainMenuStep3 = Step("mainMenuStep3", "Press Battle to fight.");
        tc.ingameStep1 = Step("ingameStep1", "Choose a ship for the round.");
        tc.ingameStep2 = Step("ingameStep2", "Fly with the stick, shoot with the buttons.");
        tc.ingameStep3 = Step("ingameStep3", "Destroy three enemy ships to win.");
        foreach (GameObject s in new[] { tc.mainMenuStep1, tc.mainMenuStep2, tc.mainMenuStep3, tc.ingameStep1, tc.ingameStep2, tc.ingameStep3 }) s.SetActive(false);
        g.tutorialController = tc;

        g.fastStarsEffect = A<ParticleSystem>("Background/fastStars");
        A<ChatManager>("GUI/Chat");
        A<ChatParticipant>("GUI/Chat/participant").prefab = Resources.Load<GameObject>("ChatText");
    }

    // A window's close button (NGUI's button-activate wiring, off).
    static void Close(string window) { ButtonActivate b = A<ButtonActivate>(window + "/Close Button"); b.target = O(window); b.state = false; Btn(window + "/Close Button"); }

    static UISlider Slider(string path, GameObject receiver, string function)
    {
        UISlider s = A<UISlider>(path);
        s.eventReceiver = receiver; s.functionName = function;
        return s;
    }

    static void MainMenu(GUIController g)
    {
        const string M = "GUI/MainMenu";
        MainMenuController mm = A<MainMenuController>(M);
        g.mainMenuParent = mm.gameObject;
        mm.usernameLabel = L(M + "/Header/username");
        mm.creditsAmountLabel = L(M + "/Header/credits");
        mm.crystalsAmountLabel = L(M + "/Header/crystals");
        mm.rankLabel = L(M + "/Header/rank");
        g.labelUsername = L(M + "/Profile/labelUsername");
        g.labelRank = L(M + "/Profile/labelRank");
        mm.creditTargetLocation = T(M + "/Header/credits");
        mm.crystalTargetLocation = T(M + "/Header/crystals");
        A<ButtonActivate>(M + "/Register Button").target = O("GUI/LoginWindow");
        L(M + "/Register Button/label", "REGISTER");
        A<ButtonActivate>(M + "/HighScores Button").target = O("GUI/ScoreBoard", false);
        L(M + "/HighScores Button/label", "HIGH SCORES");

        mm.battleSelection = Btn(M + "/Tabs/Battle");
        mm.shopSelection = Btn(M + "/Tabs/Shop");
        mm.upgradeSelection = Btn(M + "/Tabs/Upgrade");
        mm.selectedSprite = Sprite("tab_selected");
        mm.unselectedSprite = Sprite("tab_unselected");
        mm.battleScreen = O(M + "/Battle");
        mm.shopScreen = O(M + "/Shop", false);
        mm.upgradeScreen = O(M + "/Upgrade", false);
        mm.hudTextMainMenu = A<HUDText>(M + "/hudText");
        mm.openCargoPrefab = Resources.Load<GameObject>("OpenCargo");
        mm.resourceCreditsPrefab = ResourceTemplate(M + "/Resources/credit", "Glitched Coin to Bank 1");
        mm.resourceCrystalPrefab = ResourceTemplate(M + "/Resources/crystal", "Glitched Coin to Bank 1");

        // Battle screen: play buttons and the crate slots
        L(M + "/Battle/Play Button/label", "BATTLE");
        L(M + "/Battle/Practice Button/label", "PRACTICE");
        L(M + "/Battle/Dock Button/label", "DOCK");
        mm.crateSlots = Many(4, i => Slot<CrateSlot>(M + "/Battle/CrateSlot" + i, true));
        mm.dailyCrate = Slot<CrateSlot>(M + "/Battle/DailyCrate", false);
        mm.winsCrate = Slot<CrateSlotWins>(M + "/Battle/WinsCrate", false);
        mm.winsCrate.winsAmountLabel = L(M + "/Battle/WinsCrate/winsAmount", "0/5");

        const string U = M + "/UnlockCargo";
        UnlockCargo uc = A<UnlockCargo>(U, false);
        uc.crateImage = S(U + "/crateImage");
        uc.buttonImage = Btn(U + "/Button");
        foreach (string f in new[] { "crystalsAmountLabel", "creditsAmountLabel", "upgradesAmountLabel", "descriptionLabel", "timerLabel", "openOrUnlockLabel", "costLabel", "statusLabel", "cargoNameLabel" })
            typeof(UnlockCargo).GetField(f).SetValue(uc, L(U + (f == "openOrUnlockLabel" || f == "costLabel" ? "/Button/" : "/") + f));
        uc.tween = A<TweenPosition>(U);
        uc.tween.from = new Vector3(0, -1000, 0); uc.tween.duration = 0.3f; uc.tween.enabled = false;
        mm.unlockCargo = uc;

        Shop(M + "/Shop");
        Upgrades(M + "/Upgrade");
        ScoreBoard();
    }

    static GameObject ResourceTemplate(string path, string sound)
    {
        ResourceEffect re = A<ResourceEffect>(path, false);
        S(path);
        re.bounceAnimation = A<Animation>(path);
        re.clips = Many(2, i => Resources.Load<AnimationClip>("bounce" + i));
        re.audioClipName = sound;
        return re.gameObject;
    }

    static T Slot<T>(string p, bool shopCrate) where T : CrateSlot
    {
        T s = A<T>(p);
        A<BoxCollider>(p);
        s.crateImage = S(p + "/crateImage");
        s.parentImage = S(p);
        s.buttonImage = S(p + "/botStuff/button");
        s.botStuff = O(p + "/botStuff");
        s.uiGlow = S(p + "/glow").gameObject;
        s.timerLabel = L(p + (p.EndsWith("DailyCrate") ? "/timer" : "/botStuff/timer")); // the daily crate's timer shows while botStuff is hidden
        s.unlockOrOpenLabel = L(p + "/botStuff/button/label");
        if (shopCrate)
        {
            s.crateTypeLabel = L(p + "/crateType");
            s.priceLabel = L(p + "/botStuff/button/price");
        }
        s.glowParticles = A<ParticleSystem>(p + "/glowParticles");
        s.appearAnimation = A<Animation>(p);
        s.appearParticles = A<ParticleSystem>(p + "/appearParticles");
        return s;
    }

    // Shop: rotating cards, crates, credits for crystals, crystals for money, and the buy windows.
    static void Shop(string P)
    {
        for (int i = 0; i < 5; i++)
        {
            GameShopItemCrystals y = ShopItem<GameShopItemCrystals>(P + "/Crystals" + i);
            y.shop_crystals_id = i;
            y.productIdentifier = "crystals" + (i + 1);
            if (i > 3) continue;
            GameShopItemCrate k = ShopItem<GameShopItemCrate>(P + "/Crate" + i);
            k.shop_crate_id = i;
            k.crateImage = S(P + "/Crate" + i + "/image");
            if (i > 2) continue;
            ShopItem<GameShopItemCredits>(P + "/Credits" + i).shop_credits_id = i;
            GameShopItemCard c = ShopItem<GameShopItemCard>(P + "/Card" + i);
            c.rotating_card_id = i;
            c.mainImage = S(P + "/Card" + i + "/image");
            c.level_bar_fill = S(P + "/Card" + i + "/levelBar");
            c.labelLevel = L(P + "/Card" + i + "/level");
            c.labelPoints = L(P + "/Card" + i + "/points");
        }

        string B = P + "/CardBuyShips";
        CardBuyShips cbs = A<CardBuyShips>(B, false);
        cbs.sellingCard = Card<Card>(B + "/card");
        cbs.buttons = new[] { Btn(B + "/Buy1"), Btn(B + "/Buy10") };
        cbs.cost_for_1_label = L(B + "/Buy1/cost");
        cbs.cost_for_100_label = L(B + "/Buy10/cost");
        cbs.buyTweenParent = O(B + "/card");
        shop.cardBuyShips = cbs;

        B = P + "/CardBuyShopItem";
        CardBuyShopIem cbi = A<CardBuyShopIem>(B, false);
        cbi.creditsAmountSprites = Many(3, i => Sprite("credits" + i));
        cbi.crystalsAmountSprites = Many(5, i => Sprite("crystals" + i));
        cbi.crateTypeSprites = Many(3, i => Sprite("crate" + i));
        cbi.nameLabel = L(B + "/name");
        cbi.costLabel = L(B + "/Button/cost");
        cbi.currencyTypeImage = S(B + "/Button/currency");
        cbi.shopItemImage = S(B + "/image");
        cbi.buttonImage = Btn(B + "/Button");
        shop.cardBuyShopItem = cbi;

        B = P + "/CardBuyCrate";
        CardBuyCrate cbc = A<CardBuyCrate>(B, false);
        cbc.crate_type_label = L(B + "/type");
        cbc.credits_amount_label = L(B + "/credits");
        cbc.cards_amount_label = L(B + "/cards");
        cbc.cost_label = L(B + "/Button/cost");
        cbc.cargoSprites = new Sprite[0];
        cbc.cargoImage = S(B + "/image");
        cbc.buyButtonImage = Btn(B + "/Button");
        cbc.buyButtonCollider = A<BoxCollider>(B + "/Button");
        shop.cardBuyCrate = cbc;
        foreach (string w in new[] { "CardBuyShips", "CardBuyShopItem", "CardBuyCrate" }) Close(P + "/" + w);
    }

    static T ShopItem<T>(string p) where T : GameShopItem
    {
        T it = A<T>(p);
        it.nameLabel = L(p + "/name");
        it.buyButtonImage = Btn(p + "/BuyButton");
        it.priceLabel = L(p + "/BuyButton/price");
        // The greyed twin of the buy button that only plays the "can't" sound.
        A<BoxCollider>(p + "/BuyButton/disabled sound");
        A<UIWidget>(p + "/BuyButton/disabled sound");
        A<DisabledSoundButton>(p + "/BuyButton/disabled sound");
        return it;
    }

    // A card face with its labels (shop, upgrade info, crate opening).
    static C Card<C>(string p, bool active = true) where C : Card
    {
        C c = A<C>(p, active);
        c.cardImage = S(p + "/image");
        c.level_fill_bar = S(p + "/levelBar");
        c.mainNameLabel = L(p + "/name");
        c.featureLabel = L(p + "/feature");
        c.lvlParent = O(p + "/lvl");
        c.levelLabel = L(p + "/lvl/level");
        c.levelPointsLabel = L(p + "/lvl/points");
        c.costLabel = L(p + "/UpgradeButton/cost");
        c.buttonUpgradeImage = Btn(p + "/UpgradeButton");
        c.lvlUpGlow = A<TweenAlpha>(p + "/glow");
        S(p + "/glow");
        c.labelCurrencyAmount = L(p + "/currencyAmount");
        c.upgradeRing = A<ParticleSystem>(p + "/ring");
        c.stars = Many(3, i => A<ParticleSystem>(p + "/star" + i));
        return c;
    }

    static void Upgrades(string P)
    {
        GameUpgradesController uc = A<GameUpgradesController>(P);
        uc.cardImageSprites = cards.cardSprites;
        uc.selectedSprite = S(P + "/selected").transform;
        var upgrades = new List<Upgrade>();
        for (int s = 0; s < ShipCards.Length; s++)
            foreach (int id in ShipCards[s])
            {
                string u = P + "/Cards/" + (s < ShipIds.Length ? "Ship" + s : "Passive") + "/" + id;
                Upgrade up = A<Upgrade>(u);
                A<BoxCollider>(u);
                up.normalBack = S(u + "/normalBack");
                up.upgradeBack = S(u + "/upgradeBack");
                up.labelUpgradeOrInfo = L(u + "/upgradeBack/label");
                up.mainImage = S(u + "/image");
                up.level_bar_fill = S(u + "/levelBar");
                up.labelLevel = L(u + "/level");
                up.labelPoints = L(u + "/points");
                upgrades.Add(up);
            }
        uc.shipSelections = ShipIds.Select(s =>
        {
            string p = P + "/Ships/Ship" + s;
            UpgradeShipSelection sel = A<UpgradeShipSelection>(p);
            A<BoxCollider>(p);
            sel.shipId = s;
            sel.shipImage = S(p + "/image");
            sel.shipUpgradesParent = O(P + "/Cards/Ship" + s);
            return sel;
        }).ToArray();
        uc.allUpgrades = upgrades.ToArray();
        cards.allUpgrades = upgrades;
        cards.allShipSelections = uc.shipSelections.ToList();

        uc.cardShipInfo = Card<CardShipInfo>(P + "/CardShipInfo", false);
        foreach (string f in new[] { "description", "hp", "hpAdd", "hpRegen", "hpRegenAdd", "energy", "energyAdd", "energyRegen", "energyRegenAdd", "acceleration", "accelerationAdd", "maxSpeed", "maxSpeedAdd" })
            typeof(CardShipInfo).GetField(f).SetValue(uc.cardShipInfo, L(P + "/CardShipInfo/" + f));
        string I = P + "/CardAbilityInfo";
        Close(P + "/CardShipInfo"); Close(I);
        uc.cardAbilityInfo = Card<CardAbilityInfo>(I, false);
        uc.cardAbilityInfo.description = L(I + "/description");
        A<UIGrid>(I + "/grid");
        // Each stat row (its value and next-level add) sits in the grid.
        foreach (string f in new[] { "damage", "range", "speed", "duration", "cooldown" })
        {
            typeof(CardAbilityInfo).GetField(f).SetValue(uc.cardAbilityInfo, L(I + "/grid/" + f + "Row/" + f));
            typeof(CardAbilityInfo).GetField(f + "Add").SetValue(uc.cardAbilityInfo, L(I + "/grid/" + f + "Row/" + f + "Add"));
        }
    }

    static void ScoreBoard()
    {
        ScoreBoardWindow sb = A<ScoreBoardWindow>("GUI/ScoreBoard", false);
        HighScoreItem Item(string p)
        {
            HighScoreItem h = A<HighScoreItem>(p);
            h.labelPosition = L(p + "/position"); h.labelUsername = L(p + "/username"); h.labelRank = L(p + "/rank");
            return h;
        }
        sb.scoreItems = Many(10, i => Item("GUI/ScoreBoard/Items/Item" + i));
        sb.playerScoreItem = Item("GUI/ScoreBoard/Player");
    }

    static void Dock(GUIController g)
    {
        DockMenuController d = A<DockMenuController>("GUI/Dock", false);
        g.dockParent = d.gameObject;
        d.availableShipsMenuItems = ShipIds.Select(i => MenuItem<AvailableShipsMenuItemDock>("GUI/Dock/Ships/Ship" + i)).ToArray();
        d.myFleetMenuItems = Many(3, i => { var f = MenuItem<FleetMenuItem>("GUI/Dock/Fleet/Fleet" + i); f.index = i; return f; });
        d.shipSprite = A<UITexture>("GUI/Dock/shipSprite");
        d.shipName = L("GUI/Dock/shipName");
        d.shipDescription = L("GUI/Dock/shipDescription");
    }

    static M MenuItem<M>(string p) where M : GameMenuItem
    {
        M m = A<M>(p);
        A<UISprite>(p);
        A<BoxCollider>(p);
        m.shipSprite = A<UITexture>(p + "/shipSprite");
        m.shipData = new ShipData { name = "", description = "", prefabName = "" };
        return m;
    }

    static void InGame(GUIController g)
    {
        const string H = "GUI/InGameHud";
        // Active at load, as GUIController.Init looks up the HP sliders' labels (hidden by the first menu).
        g.inGameHudParent = O(H);
        g.playerHudsParent = O(H + "/playerHuds");
        foreach (string s in new[] { "playerHp", "playerEnergy", "enemyHp", "enemyHenergy" })
        {
            typeof(GUIController).GetField(s).SetValue(g, A<UISlider>(H + "/playerHuds/" + s));
            if (s.EndsWith("Hp")) L(H + "/playerHuds/" + s + "/label");
        }
        g.playerShipTextue = A<UITexture>(H + "/playerHuds/playerShip");
        g.enemyShipTexture = A<UITexture>(H + "/playerHuds/enemyShip");
        g.labelPlayerUsername = L(H + "/playerHuds/playerName");
        g.labelOpponentUsername = L(H + "/playerHuds/opponentName");
        g.playerScore = L(H + "/scores/playerScore");
        g.enemyScore = L(H + "/scores/enemyScore");
        g.pingLabel = L(H + "/pingLabel");
        g.gameTimerParent = O(H + "/timer");
        g.timerLabel = L(H + "/timer/timerLabel");
        g.joystick = A<UltimateJoystick>(H + "/joystick").gameObject;
        g.shootButtonsParent = O(H + "/shootButtons");
        g.shootButtonSmall = A<ShootButtonSmall>(H + "/shootButtons/shootButtonSmall");
        g.shootButtonBig = A<ShootButtonBig>(H + "/shootButtons/shootButtonBig");
        Btn(H + "/shootButtons/shootButtonSmall"); Btn(H + "/shootButtons/shootButtonBig");
        // The emote panel opens from its button and slides back once an emote is said.
        A<TweenPosition>(H + "/Emotes", false).enabled = false;
        A<ButtonActivate>(H + "/Emote Button").target = O(H + "/Emotes");
        string[] emotes = { "Hi!", "Good game", "Oops", "Wow!" };
        for (int i = 0; i < emotes.Length; i++)
        {
            A<EmoteButton>(H + "/Emotes/Emote" + i);
            Btn(H + "/Emotes/Emote" + i);
            L(H + "/Emotes/Emote" + i + "/label", emotes[i]);
        }

        // The ship choice between rounds
        const string F = "GUI/FleetMenu";
        InGameFleetMenuController fm = A<InGameFleetMenuController>(F);
        fm.child = O(F + "/child");
        fm.availableShipsMenuItems = ShipIds.Select(i => MenuItem<AvailableShipsMenuItem>(F + "/child/Ships/Ship" + i)).ToArray();
        fm.randomSelectionItem = MenuItem<AvailableShipsMenuItemRandom>(F + "/child/Random");
        fm.randomSelectionItem.shipData.id = -1;
        fm.selectedShipNameLabel = L(F + "/child/selectedName");
        fm.selectedShipDescriptionLabel = L(F + "/child/selectedDescription");
        fm.selectedShipTexture = A<UITexture>(F + "/child/selectedTexture");
        fm.player1Label = L(F + "/child/player1");
        fm.player2Label = L(F + "/child/player2");

        A<PlayerEmoteController>("GUI/PlayerEmoteController");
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

    static void Prefabs()
    {
        int shipsLayer = LayerMask.NameToLayer("Ships"), asteroids = LayerMask.NameToLayer("Asteroids");
        foreach (bool ai in new[] { false, true })
        {
            string n = ai ? "Offline_AI" : "PlayerShip1";
            GameObject go = Prefab(n);
            go.layer = shipsLayer;
            go.tag = ai ? "Enemy" : "Player";
            A<Rigidbody2D>(n);
            A<PolygonCollider2D>(n);
            A<PhotonView>(n);
            A<PhotonTransformView>(n);
            GameShipController sh = A<GameShipController>(n);
            sh.isAI = ai;
            sh.shipData = new ShipData();
            sh.pivots1 = new List<Transform>(); sh.pivots2 = new List<Transform>();
            sh.isPlayerIndicatorParticles = A<ParticleSystem>(n + "/indicator");
            if (ai) A<AIMovement>(n);
        }

        // The ship models: a sprite, its outline, the shot pivots and the engine flame.
        foreach (int i in ShipIds)
        {
            string n = "ship" + (i + 1);
            Prefab(n, "Ships/" + n);
            A<SpriteRenderer>(n);
            // The outline reaches past the 1.5 of the ship's border probe, so a ship flown into a wall touches it.
            A<PolygonCollider2D>(n).points = new[] { new Vector2(0, 1.8f), new Vector2(1.5f, -1.2f), new Vector2(-1.5f, -1.2f) };
            if (i % 2 == 0) T(n + "/pivot1", 0, 1.3f);
            else { T(n + "/pivot1", -0.5f, 1.2f); T(n + "/pivot1 ", 0.5f, 1.2f).name = "pivot1"; }
            T(n + "/pivot2", 0, 1.4f);
            T(n + "/flame", 0, -1);
            A<SpriteRenderer>(n + "/flame/sprite");
        }

        for (int i = 0; i < ProjectileTypes.Length; i++) ProjectilePrefab(i);

        // A machine gun burst's single bullet
        Prefab("machine gun bullet");
        Shot<ProjectileMachineGunSingle>("machine gun bullet", 3).effect = O("machine gun bullet/effect").transform;
        A<ParticleSystem>("machine gun bullet/effect");

        for (int i = 1; i <= 15; i++)
        {
            string n = "asteroid_" + i;
            Prefab(n).layer = asteroids;
            A<SpriteRenderer>(n);
            A<CircleCollider2D>(n).radius = 1 + i % 3 * 0.25f;
            A<Asteroid>(n).cracks = Many(3, c => { SpriteRenderer r = A<SpriteRenderer>(n + "/crack" + c); r.enabled = c == 0; return r; });
        }

        for (int i = 0; i < PowerUps.Length; i++)
        {
            Prefab(PowerUps[i]);
            A<SpriteRenderer>(PowerUps[i]);
            GamePowerUp p = A<GamePowerUp>(PowerUps[i]);
            p.type = (GamePowerUp.Type)i;
            p.triggerCollider = A<CircleCollider2D>(PowerUps[i]);
            p.triggerCollider.isTrigger = true;
            Rotate r = A<Rotate>(PowerUps[i]);
            r.axis = Vector3.forward; r.rate = 90;
        }

        Prefab("PlayerEmote");
        A<UIFollowTarget>("PlayerEmote");
        L("PlayerEmote/label");
        Prefab("selection cover");
        S("selection cover");
        Prefab("Engine Trail Particle System");
        A<ParticleSystem>("Engine Trail Particle System");
        Prefab("ChatText");
        A<HUDText>("ChatText/text");
        Prefab("ShootingStar");
        A<ShootingStarEffect>("ShootingStar");
        A<ParticleSystem>("ShootingStar");
        A<CFX_AutoStopLoopedEffect>("ShootingStar");
        A<CFX_Demo_Translate>("ShootingStar").speed = 10;
        // The explosions: particles that stop, turned at random, and go away by themselves.
        foreach (string n in new[] { "Big Bang", "explosion_big_0", "laser_explosion_big_0", "fireExplosionBase", "FireworksEffect" })
        {
            Prefab(n);
            A<ParticleSystem>(n);
            A<CFX_AutoStopLoopedEffect>(n);
            A<CFX_Demo_RandomDir>(n);
            A<OnEnableDestroyAndUnparent>(n).unParent = n != "FireworksEffect";
        }

        OpenCargo();
    }

    static P Shot<P>(string n, int id) where P : Projectile
    {
        P p = A<P>(n);
        p.projectileData = new ProjectileData { id = id };
        p.AiPressRandomRange = new Vector2(1, 3);
        A<Rigidbody2D>(n);
        if (O(n).GetComponent<Collider2D>() == null && !(p is ProjectileSpeedBoost)) A<CircleCollider2D>(n).radius = 0.3f; // the boost rides on its ship, with no outline of its own
        p.renderers = new Renderer[] { A<SpriteRenderer>(n) };
        return p;
    }

    static void ProjectilePrefab(int i)
    {
        string n = "Projectile" + i;
        Prefab(n);
        A<PhotonView>(n);
        if (i == 6) { A<CircleCollider2D>(n).radius = 2; O(n).layer = LayerMask.NameToLayer("Ships"); O(n).tag = "Shield"; }
        Projectile p = (Projectile)O(n).AddComponent(ProjectileTypes[i]);
        p.projectileData = new ProjectileData { id = i };
        Shot<Projectile>(n, i);
        Transform Child(string c, float y = 0) => T(n + "/" + c, 0, y);
        switch (p)
        {
            case ProjectileFlamer f:
                f.theRay = Child("ray");
                f.lineCastEnds = Many(3, k => T(n + "/end" + k, k - 1, 5));
                break;
            case ProjectileRay r: r.theRay = Child("ray", 1.2f); A<SpriteRenderer>(n + "/ray"); break; // the beam starts 1.2 ahead, past the ship's nose
            case ProjectileGuided g:
                g.trail = A<SpriteRenderer>(n + "/trail");
                A<PhotonTransformView>(n);
                break;
            case ProjectileClusterBomb c:
                c.bombRenderer = A<SpriteRenderer>(n);
                c.clusters = Many(6, k => { T(n + "/" + k, Mathf.Sin(k * Mathf.PI / 3) * 0.5f, Mathf.Cos(k * Mathf.PI / 3) * 0.5f); return Shot<ProjectileClusterSingle>(n + "/" + k, 5); });
                break;
            case ProjectileShortRandomRay s:
                s.from = Child("from"); s.to = Child("to", 1);
                VectorLineDrawer v = A<VectorLineDrawer>(n + "/line");
                A<LineRenderer>(n + "/line");
                v.start = s.from; v.end = s.to;
                break;
            case ProjectileBallOfSteel b:
                A<ParticleScaler>(n + "/ball");
                A<ParticleScalerRuntime>(n + "/ball");
                A<ParticleSystem>(n + "/ball");
                break;
            case ProjectileHook h:
                A<PhotonTransformView>(n);
                h.chainBase = Child("chainBase"); h.theHook = Child("hook"); h.target = Child("target");
                break;
            case ProjectileDOT d: d.projectileParent = O(n + "/projectile"); d.dotParent = O(n + "/dot"); break;
            case ProjectileRayLongFast l: l.thinRay = O(n + "/thinRay", false); l.fatRay = O(n + "/fatRay", false); break;
            case ProjectileMachineGun m: m.usePivots = i == 17; break;
        }
    }

    // The crate-opening effect and the card it shows.
    static void OpenCargo()
    {
        const string C = "OpenCargo";
        Prefab(C);
        OpenEffect e = A<OpenEffect>(C);
        A<OpenCargoAppear>(C);
        A<BoxCollider>(C);
        e.flashes = Many(2, i => A<ParticleSystem>(C + "/flash" + i));
        e.bigLights = A<ParticleSystem>(C + "/bigLights");
        e.holyRings = A<ParticleSystem>(C + "/holyRings");
        e.particlesParent = O(C + "/particles", false);
        e.raysParent = O(C + "/rays", false);
        e.openAnim1_1 = O(C + "/anim1_1", false); e.openAnim1_2 = O(C + "/anim1_2", false);
        e.openAnim2_1 = O(C + "/anim2_1", false); e.openAnim2_2 = O(C + "/anim2_2", false);
        e.crate = O(C + "/crate");
        e.crateOpen = S(C + "/crate/open");
        e.crateOpen.gameObject.SetActive(false);
        e.crateClosed = S(C + "/crate/closed");
        e.card = Card<Card>(C + "/card");
        e.cardWidget = A<UIWidget>(C + "/card");
        e.cardWidget.alpha = 0;
        e.line1left = S(C + "/lines/1left"); e.line1right = S(C + "/lines/1right");
        e.line2left = S(C + "/lines/2left"); e.line2right = S(C + "/lines/2right");
        e.linesAnimation = A<Animation>(C + "/lines");
        e.amountOfSameCardsLabel = L(C + "/amountOfSame");
        e.amountOfCardsInCrates = Many(5, i => { L(C + "/cardsLeft/" + (i + 1) + "/label"); return O(C + "/cardsLeft/" + (i + 1)); });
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
    void OnClick() { target.SetActive(state); }
}

// The OpenCargo prefab's appear animation, whose event starts the crate-opening intro once the effect is shown.
public class OpenCargoAppear : MonoBehaviour
{
    void Start() { GetComponent<OpenEffect>().OnOpenCrate(); }
}
