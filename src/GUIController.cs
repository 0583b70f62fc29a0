/*
 * Switches the game's NGUI screens by activating and deactivating parent objects: main menu,
 * practice and room-making menus, dock, in-game HUD with its fleet selection screen, and game
 * over. Callers invoke the On* methods as play moves from connecting to a ready room, battle,
 * round end and game over. Each method sets only the panels it names and leaves the others as they
 * were. While enabled, FixedUpdate polls the ping and the enemy ship's stats from
 * GamePlayerController. Other controllers call ShowLoading and ShowFastStars to show waiting
 * states.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class GUIController : MonoSingleton<GUIController> {
    public Camera uiCamera;
    public Camera gameCamera;
    public HUDText playerHudText;
    public HUDText enemyHudText;
    public ShootButton shootButtonSmall;
    public ShootButton shootButtonBig;
    public GameObject shootButtonsParent;
    public GameObject gameTimerParent;

    public GameObject mainMenuParent;
    public GameObject gameOverParent;
    public GameObject settingsParent;

    public UILabel commentText;

    public UILabel playerScore;
    public UILabel enemyScore;

    public UILabel timerLabel;
    public UILabel pingLabel;

    public UILabel labelPlayerUsername;
    public UILabel labelOpponentUsername;

    public UISlider playerHp;
    public UISlider playerEnergy;
    public UISlider enemyHp;
    public UISlider enemyHenergy;
    [HideInInspector]
    public UILabel playerHpLabel;
    [HideInInspector]
    public UILabel enemyHpLabel;

    public GameObject dockParent;
    public GameObject inGameHudParent;
    public GameObject joystick;

    public GameObject playerHudsParent;

    public UITexture enemyShipTexture;
    public UITexture playerShipTextue;

    public UILabel labelUsername;
    public UILabel labelRank;

    //Practice Vs AI
    public GameObject practiceMenuParent;
    public GameObject practiceMenuButtonsParent;

    //room making
    public GameObject roomMakingParent;
    public ConfirmationWindow confirmationWindow;

    public GameObject searchingParent;

    public TweenAlpha blackOverlay;
    public GameObject loadingIndicator;
    UI2DSprite loadingBlackOverlay;

    public TutorialController tutorialController;

    public SettingsWindow settingsWindow;

    public ParticleSystem fastStarsEffect;

    /// <summary>
    /// Starts with the black overlay fully opaque and the loading indicator shown at local y -250.
    /// OnMainMenu later plays the overlay's alpha tween forward.
    /// </summary>
    public override void Init() {
        base.Init();
        blackOverlay.gameObject.SetActive(true);
        blackOverlay.GetComponent<UI2DSprite>().alpha = 1;
        loadingBlackOverlay = loadingIndicator.GetComponent<UI2DSprite>();
        Vector3 p = loadingIndicator.transform.localPosition;
        p.y = -250;
        loadingIndicator.transform.localPosition = p;


        // The HP labels are found as children of the sliders, so each slider must have a UILabel
        // beneath it.
        enemyHpLabel = enemyHp.GetComponentInChildren<UILabel>();
        playerHpLabel = playerHp.GetComponentInChildren<UILabel>();
        ShowLoading(true);
    }

    private void FixedUpdate() {
        // Refreshed every physics step. GetPing reports the round-trip time to the Photon server
        // in milliseconds.
        pingLabel.text = "Ping: " + PhotonNetwork.GetPing();

        GameShipController enemyShipController = MonoSingleton<GamePlayerController>.instance.enemyShipController;
        GameShipController playerShipController = MonoSingleton<GamePlayerController>.instance.playerShipController;

        // Enemy bars, label and both scores update only while an enemy ship exists. Sliders take a
        // 0..1 ratio of the current value to the maximum.
        if (enemyShipController) {
            enemyHp.value = enemyShipController.shipData.hp / enemyShipController.shipData.max_hp;
            // Both numbers are rounded to whole values, e.g. hp 74.6 of 150 reads "75/150".
            enemyHpLabel.text = Mathf.RoundToInt(enemyShipController.shipData.hp) + "/" + Mathf.RoundToInt(enemyShipController.shipData.max_hp);
            enemyHenergy.value = enemyShipController.shipData.energy / enemyShipController.shipData.max_energy;

            // The scores are crossed: the enemy's score is the number of the player's ships that
            // died, and the player's score is the number of the enemy's.
            enemyScore.text = playerShipController.numOfDeadShips.ToString();
            playerScore.text = enemyShipController.numOfDeadShips.ToString();
        }
    }

    public void OnMainMenu() {
        enabled = true;
        blackOverlay.enabled = true;
        blackOverlay.PlayForward();

        mainMenuParent.SetActive(true);
        practiceMenuParent.SetActive(false);
        roomMakingParent.SetActive(false);
        gameOverParent.SetActive(false);
        inGameHudParent.SetActive(false);
        dockParent.SetActive(false);
        joystick.SetActive(false);
        settingsParent.SetActive(false);
        commentText.text = string.Empty;

        // IsRegistered defaults to 0 on first run, and the Register button is shown only while it
        // is 0. GameObject.Find returns only active objects, so an inactive button is left as it
        // is.
        if (!PlayerPrefs.HasKey("IsRegistered")) {
            PlayerPrefs.SetInt("IsRegistered", 0);
        }
        PlayerPrefs.Save();
        GameObject registerB = GameObject.Find("Register Button");
        if (!registerB) return;
        registerB.SetActive(PlayerPrefs.GetInt("IsRegistered") == 0);
    }

    public void OnSettings() {
        settingsParent.SetActive(true);
    }

    public void OnConnect() {
        commentText.text = "Connecting...";
        mainMenuParent.SetActive(false);
        ShowFastStars(true);
    }
    public void OnJoinedRoom() {
        mainMenuParent.SetActive(false);
    }

    /// <summary>
    /// Opens the HUD with the fleet selection screen up. The shoot buttons and the timer stay
    /// hidden until OnBattleStart.
    /// </summary>
    public void OnGameReady() {        
        ShowLoading(false);
        practiceMenuParent.SetActive(false);
        inGameHudParent.SetActive(true);
        shootButtonsParent.gameObject.SetActive(false);
        gameTimerParent.gameObject.SetActive(false);
        ShowSelectionScreen(true);
    }

    public void OnBattleStart() {
        ShowSelectionScreen(false);
        shootButtonsParent.gameObject.SetActive(true);
        gameTimerParent.gameObject.SetActive(true);

        labelPlayerUsername.text = PlayerPrefs.GetString("Username");
        // Offline, the opponent label shows the ranked bot name, or "Trainer" when that name is
        // empty. Online, it shows the first other player's Photon name.
        string rankedName = MonoSingleton<GameController>.instance.photonConnectionController.rankedBotName;
        string offlineName = (rankedName == string.Empty) ? "Trainer" : rankedName;

        labelOpponentUsername.text = PhotonNetwork.offlineMode ? offlineName : PhotonNetwork.otherPlayers[0].name;
    }

    public void OnRoundEnded() {
        ShowSelectionScreen(true);
    }

    /// <summary>
    /// Showing the fleet menu hides the player HUDs, the joystick and both shoot buttons, and
    /// hiding it brings them back. OnRoundEnded uses this to return to selection between rounds.
    /// </summary>
    public void ShowSelectionScreen(bool show) {
        MonoSingleton<InGameFleetMenuController>.instance.Show(show);

        playerHudsParent.SetActive(!show);

        joystick.SetActive(!show);
        shootButtonBig.gameObject.SetActive(!show);
        shootButtonSmall.gameObject.SetActive(!show);
    }

    public void OnGameOver(bool isWinner) {
        gameOverParent.SetActive(true);
    }

    public void OnEnterPracticeMenu() {
        mainMenuParent.SetActive(false);
        practiceMenuParent.SetActive(true);
        practiceMenuButtonsParent.SetActive(true);
        roomMakingParent.SetActive(false);
    }
    public void OnEnterRoomMakingMenu() {
        mainMenuParent.SetActive(false);
        roomMakingParent.SetActive(true);
    }

    public void OnLeaveRoomMakingMenu() {
        mainMenuParent.SetActive(true);
        roomMakingParent.SetActive(false);
    }

    /// <summary>
    /// Deactivates the black overlay object outright instead of tweening it. Loading and the star
    /// effect stay up until later calls hide them.
    /// </summary>
    public void OnStartPracticeVsAI() {
        practiceMenuParent.SetActive(false);
        inGameHudParent.SetActive(true);
        shootButtonBig.gameObject.SetActive(false);
        shootButtonSmall.gameObject.SetActive(false);
        mainMenuParent.SetActive(false);

        blackOverlay.gameObject.SetActive(false);
        ShowLoading(true);
        ShowFastStars(true);
    }

    public void OnEnterDock() {
        mainMenuParent.SetActive(false);
        dockParent.SetActive(true);
    }

    public void ShowLoading(bool show) {
        loadingIndicator.SetActive(show);
    }

    /// <summary>
    /// Showing cancels a pending hide and puts the effect at local z 40. Hiding moves it to world
    /// z -5 over 4 seconds and turns it off once that same 4-second time has passed.
    /// </summary>
    public void ShowFastStars(bool show) {
        if (show) {
            // Cancels a pending hide, so a DeactivateFastStars queued by an earlier
            // ShowFastStars(false) cannot switch the effect off after it is shown again. Also
            // stops a move still in progress.
            CancelInvoke("DeactivateFastStars");
            iTween.Stop(fastStarsEffect.gameObject);
            fastStarsEffect.gameObject.SetActive(true);
            Vector3 localPos = fastStarsEffect.transform.localPosition;
            localPos.z = 40;
            fastStarsEffect.transform.localPosition = localPos;
        } else {
            // Invoke finds the method by this name string, so renaming DeactivateFastStars
            // requires changing it here too.
            Invoke("DeactivateFastStars", 4);
            Vector3 endPos = fastStarsEffect.transform.position;
            endPos.z = -5;
            iTween.MoveTo(fastStarsEffect.gameObject, endPos, 4);
        }
    }

    private void DeactivateFastStars() {
        fastStarsEffect.gameObject.SetActive(false);
    }
}
