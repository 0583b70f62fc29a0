/*
 * Runs the top-level game flow. It tracks the current screen or phase, routes Escape to a
 * per-state back action, and starts networked matches. StartMatch resets match UI and result,
 * schedules SetShipControllers to wire camera, HUD and bars to both ships, and broadcasts OnReady.
 * Every client plays the same countdown, then the master client broadcasts a network timestamp.
 * Each client waits for that timestamp before unlocking the battle, dropping the spawn shields and
 * giving ships their data. Game over is forwarded to GamePlayerController.
 */
using Photon;
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GameController : MonoSingleton<GameController>
{
    /// <summary>
    /// Gates the diagnostic prints in SetShipControllers; ShowDebug turns it on and nothing here
    /// turns it off.
    /// </summary>
    public bool showDebug;
    public ConnectionController photonConnectionController;
    public Transform spawnPoint1;
    public Transform spawnPoint2;
    public GameObject spawnShield1;
    public GameObject spawnShield2;
    public GameState gameState;
    /// <summary>
    /// Set to Ready when a countdown starts and to InProgress when the battle starts; OnReadyRPC
    /// reads it to avoid a second countdown.
    /// </summary>
    public MatchState currentMatchState;

    public enum GameState
    {
        Init,
        MainMenu,
        Dock,
        Practice,
        ConnectingToGame,
        InMatch
    }

    /// <summary>
    /// Every session starts in the Init state, and any open Photon connection is dropped, so a
    /// scene reload begins disconnected.
    /// </summary>
    public override void Init()
    {
        base.Init();

        gameState = GameState.Init;

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }
        photonConnectionController = GetComponent<ConnectionController>();
    }

    void Update()
    {
        // Escape is the only input read here; Back decides what it means from gameState.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }

    public void ConnectToGame()
    {
        StartCoroutine(ConnectToGameCR());
    }

    /// <summary>
    /// Logs the play action, then waits 0.2 seconds before entering the connecting state and asking
    /// for an online ranked match.
    /// </summary>
    private IEnumerator ConnectToGameCR()
    {
        AnalyticsController.instance.PlayNow();
        yield return new WaitForSeconds(.2f);
        gameState = GameState.ConnectingToGame;
        PhotonNetwork.offlineMode = false;
        photonConnectionController.matchSettings.type = MatchType.Ranked;
        photonConnectionController.Connect();
    }

    public void EnterPracticeMenu()
    {
        gameState = GameState.Practice;
        GUIController.instance.OnEnterPracticeMenu();
    }

    /// <summary>
    /// Only the first-ever call stores FT_PlayRbot and logs the ranked-bot event. A later call logs
    /// the trainer event once, and only while a ranked bot name is set. Photon then runs offline,
    /// so the match needs no server.
    /// </summary>
    public void StartPracticeVsAI()
    {
        if (!PlayerPrefs.HasKey("FT_PlayRbot"))
        {
            PlayerPrefs.SetInt("FT_PlayRbot", 1);
            AnalyticsController.instance.FirstTime_PlayedVsRankedBot();
        }else if(photonConnectionController.rankedBotName != string.Empty && !PlayerPrefs.HasKey("FT_PlayVsTrainer"))
        {
            PlayerPrefs.SetInt("FT_PlayVsTrainer", 1);
            AnalyticsController.instance.FirstTime_PlayedVsTrainer();
        }
        PhotonNetwork.offlineMode = true;
        GUIController.instance.OnStartPracticeVsAI();
    }

    public void EnterMenu()
    {
        // Hands the screen sleep timeout back to the system setting before showing the main menu.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        gameState = GameState.MainMenu;
        GUIController.instance.OnMainMenu();
    }

    public void EnterDock()
    {
        gameState = GameState.Dock;
        GUIController.instance.OnEnterDock();
    }

    /// <summary>
    /// lastGameResult is reset to None so GameOverCR accepts a result for this match.
    /// </summary>
    public void StartMatch()
    {
        BorderController.instance.OnMatchStart();
        GamePowerUpController.instance.OnMatchStart();
        gameState = GameState.InMatch;
        GUIController.instance.searchingParent.SetActive(false);
        GUIController.instance.commentText.text = string.Empty;
        MasterAudio.PlaySound("UI_Animate_Clean_Beeps_Appear_stereo");
        // Invoke calls the method by name after two seconds, so renaming SetShipControllers would
        // stop this call without a compile error.
        Invoke("SetShipControllers", 2f);
        GamePlayerController.instance.playerData.lastGameResult = GameResult.None;
        CameraController.instance.OnMatchStart();
        OnReady();
    }

    /// <summary>
    /// The enemy is any controller this client does not own or that is AI; if several match, the
    /// last one found wins. Requires playerShipController to be set already.
    /// </summary>
    void SetShipControllers()
    {
        GameShipController[] shipControllers = FindObjectsOfType<GameShipController>();
        if (showDebug)
        {
            print("setup ship controllers..found:" + shipControllers.Length);
        }
        foreach (GameShipController shipController in shipControllers)
        {
            if (!shipController.photonView.isMine || shipController.isAI)
            {
                GamePlayerController.instance.enemyShipController = shipController;
            }
        }
        CameraController.instance.myShip = GamePlayerController.instance.playerShipController.transform;
        // Until an enemy exists this retries every 0.2 seconds. The enemy camera target and HUD
        // wiring below happen only on the run that finds one.
        if (GamePlayerController.instance.enemyShipController == null)
        {
            if (showDebug)
            {
                print("enemyShipController == null");
            }
            Invoke("SetShipControllers", 0.2f);
            return;
        }
        CameraController.instance.enemyShip = GamePlayerController.instance.enemyShipController.transform;

        GUIController.instance.playerHudText.GetComponent<UIFollowTarget>().target = GamePlayerController.instance.playerShipController.transform;
        GUIController.instance.playerHudText.GetComponent<UIFollowTarget>().enabled = true;

        GUIController.instance.enemyHudText.GetComponent<UIFollowTarget>().target = GamePlayerController.instance.enemyShipController.transform;
        GUIController.instance.enemyHudText.GetComponent<UIFollowTarget>().enabled = true;


        // The enemy gets the GUI HP bar, energy bar and HP label; the player ship only gets its HP
        // label here.
        GamePlayerController.instance.enemyShipController.hpBar = GUIController.instance.enemyHp;
        GamePlayerController.instance.enemyShipController.energyBar = GUIController.instance.enemyHenergy;
        GamePlayerController.instance.enemyShipController.hpLabel = GUIController.instance.enemyHpLabel;
        GamePlayerController.instance.playerShipController.hpLabel = GUIController.instance.playerHpLabel;
    }

    public void OnGameOverMainMenuButtonClicked()
    {
        SceneManager.LoadScene(0);
    }
    
    /// <summary>
    /// Init offers a retry and MainMenu a quit. Dock returns to the menu directly. Connecting and
    /// InMatch share one leave prompt. Practice disconnects if needed and returns without asking.
    /// Prompts call back by method name on this object with the user's answer.
    /// </summary>
    public void Back()
    {
        switch (gameState)
        {
            case GameState.Init:
                GUIController.instance.confirmationWindow.gameObject.SetActive(true);
                GUIController.instance.confirmationWindow.Init(gameObject, "OnLoginBackConfirmed", "Try Again?");
                break;
            case GameState.MainMenu:
                GUIController.instance.confirmationWindow.gameObject.SetActive(true);
                GUIController.instance.confirmationWindow.Init(gameObject, "OnInMainMenuBackConfirmed", "Are you sure you want to quit?");
                break;
            case GameState.Dock:
                EnterMenu();
                break;
            case GameState.ConnectingToGame:
            case GameState.InMatch:
                GUIController.instance.confirmationWindow.gameObject.SetActive(true);
                GUIController.instance.confirmationWindow.Init(gameObject, "OnInMatchBackConfirmed", "Are you sure you want to leave the game?");
                break;
            case GameState.Practice:
                if (PhotonNetwork.connected)
                {
                    PhotonNetwork.Disconnect();
                }
                EnterMenu();
                break;
        }
    }

    /// <summary>
    /// Answer to the Init prompt: yes reloads scene 0 to try again, no quits the application.
    /// </summary>
    public void OnLoginBackConfirmed(bool isConfiremd)
    {
        if (isConfiremd)
        {
            SceneManager.LoadScene(0);
        }
        else
        {
            Application.Quit();
        }
    }

    public void OnInMatchBackConfirmed(bool isConfirmed)
    {
        // Leaving a match is done by reloading scene 0.
        if (isConfirmed)
        {
            SceneManager.LoadScene(0);
        }
    }

    public void OnInMainMenuBackConfirmed(bool isConfirmed)
    {
        if (isConfirmed)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Sent to all clients including this one, so both players' StartMatch calls reach every
    /// client.
    /// </summary>
    public void OnReady()
    {
        PhotonView photonView = PhotonView.Get(this);
        photonView.RPC("OnReadyRPC", PhotonTargets.All);
    }

    [PunRPC]
    public void OnReadyRPC()
    {
        // The coroutine sets Ready before its first yield, so a second player's RPC arriving later
        // is skipped and each client runs one countdown.
        if (currentMatchState != MatchState.Ready)
        { 
            StartCoroutine(OnReadyCR());
        }
    }

    /// <summary>
    /// The GUI ready hook fires only when the local player has no ship yet. Timing: 2 s, then "Get
    /// Ready", 2 s, then 3, 2 and 1 a second apart, and one more second before the start request, 7
    /// seconds in all.
    /// </summary>
    private IEnumerator OnReadyCR()
    {
        currentMatchState = MatchState.Ready;
        if (GamePlayerController.instance.playerShipController.ship == null)
        {
            GUIController.instance.OnGameReady();
        }
        spawnShield1.SetActive(true);
        spawnShield2.SetActive(true);
        yield return new WaitForSeconds(2f);
        GUIController.instance.commentText.text += "Get Ready";
        MasterAudio.PlaySound3DAtVector3AndForget("VOICE_ROBOTIC_MALE_Get_Ready_3_stereo", Camera.main.transform.position);
        yield return new WaitForSeconds(2f);
        MasterAudio.PlaySound3DAtVector3AndForget("VOICE_ROBOTIC_MALE_3_stereo", Camera.main.transform.position);
        GUIController.instance.commentText.text = "3";
        yield return new WaitForSeconds(1f);
        MasterAudio.PlaySound3DAtVector3AndForget("VOICE_ROBOTIC_MALE_2_stereo", Camera.main.transform.position);
        GUIController.instance.commentText.text = "2";
        yield return new WaitForSeconds(1);
        MasterAudio.PlaySound3DAtVector3AndForget("VOICE_ROBOTIC_MALE_1_stereo", Camera.main.transform.position);
        GUIController.instance.commentText.text = "1";
        GUIController.instance.ShowFastStars(false);
        yield return new WaitForSeconds(1);
        // Only the master client sends the start, stamped with its current network time, so the
        // battle is started once per match.
        if (PhotonNetwork.player.isMasterClient)
        {
            PhotonView photonView = PhotonView.Get(this);
            photonView.RPC("StartBattleRPC", PhotonTargets.All, PhotonNetwork.time);
        }
    }

    [PunRPC]
    public void StartBattleRPC(double timeStamp)
    {
        StartCoroutine(StartBattleCR(timeStamp));
    }

    private IEnumerator StartBattleCR(double timeStamp)
    {
        // Yields frame by frame until this client's network time reaches the master's stamp; if it
        // is already past, the battle starts at once.
        while (PhotonNetwork.time < timeStamp)
        {
            yield return null;
        }
        
        MasterAudio.PlaySound3DAtVector3AndForget("VOICE_ROBOTIC_MALE_Go_1_Aggressive_stereo", Camera.main.transform.position);
        GUIController.instance.commentText.text = "Go!";
        GUIController.instance.OnBattleStart();
        // Stored as local Time.time, not network time, so it only compares with this client's
        // clock.
        photonConnectionController.matchSettings.roundStartTimeStamp = Time.time;
        currentMatchState = MatchState.InProgress;
        spawnShield1.SetActive(false);
        spawnShield2.SetActive(false);

        print("sp change ship omode=" + PhotonNetwork.offlineMode);
        ShipData enemyShipData = GamePlayerController.instance.enemyShipController.shipData;
        // Only offline matches give an enemy without a ship a random AI ship. A player without a
        // ship gets the fleet menu's selection.
        if (PhotonNetwork.offlineMode && GamePlayerController.instance.enemyShipController.ship == null)
        {
            GamePlayerController.instance.enemyShipController.ChangeShip(LocalShipDataBase.instance.GetRandomAIShip());
        }
        
        if (GamePlayerController.instance.playerShipController.ship == null)
        {
            ShipData selectedShip = InGameFleetMenuController.instance.GetSelectedShip();
            GamePlayerController.instance.playerShipController.ChangeShip(selectedShip);
        }
        yield return new WaitForEndOfFrame();
        // Tutorial step 3 starts after an end-of-frame wait, and only when the ShowTutorial pref
        // is 1. "Go!" is cleared a second later.
        if (PlayerPrefs.GetInt("ShowTutorial") == 1)
        {
            GUIController.instance.tutorialController.StartInGameStep3();
        }
        yield return new WaitForSeconds(1);
        GUIController.instance.commentText.text = string.Empty;
    }

    public void GameOver(GameResult enumResult)
    {
        // GamePlayerController ignores repeat results within one match.
        GamePlayerController.instance.GameOver(enumResult);
    }

    public void ShowDebug()
    {
        showDebug = true;
    }
}
