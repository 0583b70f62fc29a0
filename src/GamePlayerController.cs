/*
 * Holds the local player's profile and the two ship controllers of the current match, and handles
 * what surrounds a match. Init seeds default volume prefs, applies them to audio, and logs
 * retention events. InitFleet loads three fleet slots from PlayerPrefs through SetFleetShip.
 * GameOverCR shows the result once per match, refocuses the camera and plays audio. For ranked
 * matches it also reports to the server and analytics, and OnEndReported then shows the rank
 * change and the game over panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using System;

public class GamePlayerController : MonoSingleton<GamePlayerController> {
    public PlayerData playerData;
    public GameObject[] shipPrefabs;
    public bool clearPlayerPrefs;
    public GameShipController playerShipController;
    public GameShipController enemyShipController;
    public BattleResult battleResult;

    public override void Init()
    {
        base.Init();
        battleResult = new BattleResult();
        // winning_ships starts as three -1 entries.
        battleResult.winning_ships = new int[3] { -1, -1, -1 };
        // Defaults are written only when a key is missing, so a stored volume, even 0, is kept.
        if (!PlayerPrefs.HasKey("MusicVolume"))
        {
            PlayerPrefs.SetFloat("MusicVolume", 0.5f);
        }
        if (!PlayerPrefs.HasKey("SoundFXVolume"))
        {
            PlayerPrefs.SetFloat("SoundFXVolume", .75f);
        }
        PersistentAudioSettings.MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
        PersistentAudioSettings.MixerVolume = PlayerPrefs.GetFloat("SoundFXVolume");
        // Time.time counts from app start, so these checks run only on launch, not on later scene
        // reloads.
        if (Time.time < 10)
        {
            double days = (DateTime.UtcNow - playerData.created).TotalDays;
            double mins = (DateTime.UtcNow - playerData.created).TotalMinutes;
            // Example: a profile created 30 minutes ago gives days of about 0.02 and mins of 30,
            // so the day-1 event fires once, and its key blocks it afterwards. The 7-day check
            // runs only when the day-1 branch is not taken.
            if(!PlayerPrefs.HasKey("1D Retention") && days < 1 && mins > 20)
            {
                PlayerPrefs.SetInt("1D Retention", 1);
                AnalyticsController.instance.Day1Retention();
            }else if(!PlayerPrefs.HasKey("7D Retention") && days > 7)
            {
                PlayerPrefs.SetInt("7D Retention", 1);
                AnalyticsController.instance.Day7Retention();
            }
        }
    }

    /// <summary>
    /// A missing key falls back to ship IDs 0, 1 and 2 for slots 0 to 2; a stored -1 keeps the slot
    /// empty.
    /// </summary>
    public void InitFleet()
    {
        playerData.fleet = new ShipData[3];
        playerData.lastGameResult = GameResult.None;
        if (PlayerPrefs.HasKey("ShipID_1"))
        {
            int shipID = PlayerPrefs.GetInt("ShipID_1");
            SetFleetShip(0, shipID);
        }
        else
        {
            SetFleetShip(0, 0);
        }

        if (PlayerPrefs.HasKey("ShipID_2"))
        {
            int shipID = PlayerPrefs.GetInt("ShipID_2");
            SetFleetShip(1, shipID);
        }
        else
        {
            SetFleetShip(1, 1);
        }

        if (PlayerPrefs.HasKey("ShipID_3"))
        {
            int shipID = PlayerPrefs.GetInt("ShipID_3");
            SetFleetShip(2, shipID);
        }
        else
        {
            SetFleetShip(2, 2);
        }
    }

    /// <summary>
    /// Slot fleetIndex is saved under ShipID_ plus fleetIndex+1, so slot 0 uses ShipID_1. The pref
    /// is written and saved on every call, including loads from InitFleet.
    /// </summary>
    public void SetFleetShip(int fleetIndex, int shipID)
    {
        if(shipID == -1)
        {
            RemoveFleetShip(fleetIndex);
            return;
        }
        ShipData shipData = LocalShipDataBase.instance.GetServerShip(shipID);
        playerData.fleet[fleetIndex] = shipData;
        PlayerPrefs.SetInt("ShipID_" + (fleetIndex + 1), shipID);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// An empty slot holds a new ShipData with id -1 instead of null, and -1 is saved so InitFleet
    /// restores it as empty.
    /// </summary>
    public void RemoveFleetShip(int fleetIndex)
    {
        playerData.fleet[fleetIndex] = new ShipData();
        playerData.fleet[fleetIndex].id = -1;
        PlayerPrefs.SetInt("ShipID_" + (fleetIndex + 1), -1);
        PlayerPrefs.Save();
    }

    public void GameOver(GameResult result)
    {
        StartCoroutine(GameOverCR(result));
    }

    private IEnumerator GameOverCR(GameResult result)
    {
        // lastGameResult latches once per match: StartMatch resets it to None, and any later
        // GameOver call before that just prints and stops.
        if(playerData.lastGameResult != GameResult.None)
        {
            print("already had game over result!");
            yield break;
        }
        playerData.lastGameResult = result;
        Vector3 pos = GUIController.instance.commentText.transform.localPosition;
        // Lifts the comment text 160 units for the result message.
        pos.y += 160;
        GUIController.instance.commentText.transform.localPosition = pos;
        switch (result)
        {
            case GameResult.win:
                GUIController.instance.commentText.text = "Victory!";
                GameObject fireworks = Instantiate(Resources.Load("FireworksEffect") as GameObject, playerShipController.transform.position, Quaternion.identity) as GameObject;
                fireworks.transform.parent = CameraController.instance.myShip;
                fireworks.transform.localPosition = Vector3.zero;
                // On a win, both camera targets become the player ship, so distance is 0 and zoom
                // settles at the range minimum. On a loss, both targets and the follow target
                // become the enemy ship.
                CameraController.instance.enemyShip = CameraController.instance.myShip;
                // Each branch waits for its music sting to finish before its voice line.
                yield return MasterAudio.PlaySoundAndWaitUntilFinished("MUSIC_EFFECT_Solo_Warm_Synth_Positive_01_stereo");
                MasterAudio.PlaySound("VOICE_ROBOTIC_MALE_Victory_2_Aggressive_stereo");
                break;
            case GameResult.loss:
                GUIController.instance.commentText.text = "Defeat!";
                CameraController.instance.myShip = CameraController.instance.enemyShip;
                CameraController.instance.cameraFollow.target = CameraController.instance.enemyShip;

                yield return MasterAudio.PlaySoundAndWaitUntilFinished("MUSIC_EFFECT_Solo_Warm_Synth_Negative_01_stereo");
                MasterAudio.PlaySound("VOICE_ROBOTIC_MALE_You_Lose_1_Aggressive_stereo");
                break;
            case GameResult.draw:
                GUIController.instance.commentText.text = "Draw";
                yield return MasterAudio.PlaySoundAndWaitUntilFinished("MUSIC_EFFECT_Solo_Warm_Synth_Positive_01_stereo");
                break;
        }
        string rankedBotName = GameController.instance.photonConnectionController.rankedBotName;
        // Offline play without a ranked bot, and any non-ranked match, end here with the panel and
        // no server report. An offline match against a named ranked bot still reports.
        if((PhotonNetwork.offlineMode && rankedBotName == string.Empty) || GameController.instance.photonConnectionController.matchSettings.type != MatchType.Ranked)
        {
            GUIController.instance.gameOverParent.SetActive(true);
            yield break;
        }
        // Reports the bot's name as the opponent when one is set, otherwise the online opponent's
        // name; the last argument flags a bot match.
        string opponentName = rankedBotName == string.Empty ? GameController.instance.photonConnectionController.matchSettings.opponnentName : rankedBotName;
        string roomName = GameController.instance.photonConnectionController.matchSettings.roomName;
        ServerController.instance.ReportEnd(opponentName, roomName, result.ToString(), this, rankedBotName != string.Empty);
        battleResult.isWin = result == GameResult.win ? true : false;
        AnalyticsController.instance.BattleEnded(battleResult);

        double playTimeDays = (DateTime.UtcNow - playerData.created).TotalDays;
        // Exact counts are compared: one event needs a stored count of exactly 4 within the first
        // day, the other exactly 19 within 28 days.
        if (playTimeDays < 1 && playerData.amount_games_played == 4)
        {
            AnalyticsController.instance.Day1_5Battles();
        }
        else if(playTimeDays < 28 && playerData.amount_games_played == 19)
        {
            AnalyticsController.instance.Day28_20Battles();
        }
    }

    /// <summary>
    /// Example: oldRank 120 and newRank 100 give rankChange 20 and sign "-", appending "New Rank:
    /// 100(-20)". Equal ranks show "(0)". The new rank is kept in playerData and in the Rank pref.
    /// </summary>
    public void OnEndReported(int oldRank, int newRank)
    {
        GUIController.instance.gameOverParent.SetActive(true);
        int rankChange = Math.Abs(oldRank - newRank);
        string rankChangeSign = oldRank > newRank ? "-" : "+";
        if(oldRank == newRank)
        {
            rankChangeSign = string.Empty;
        }
        GUIController.instance.commentText.text += "\nNew Rank: " + newRank + "(" + rankChangeSign + rankChange + ")";
        playerData.rank = newRank;
        PlayerPrefs.SetInt("Rank", newRank);
    }

    public void ClearAllPlayerPrefs()
    {
        // Wipes every pref, including fleet, volume and tutorial keys, then reloads scene 0.
        PlayerPrefs.DeleteAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Linear search by card_id that returns the first match, or null when none matches.
    /// </summary>
    public CardData GetPlayerCard(int id)
    {
        foreach (CardData cardData in playerData.cards)
        {
            if(cardData.card_id == id)
            {
                return cardData;
            }
        }
        return null;
    }
}
