/*
 * Reports player actions and milestones to Unity Analytics as custom events and to Facebook as app
 * events, and passes in-app purchases to Facebook's purchase logging. Each method builds a small
 * parameter dictionary and sends it straight away. Most attach the current player's username, read
 * from GamePlayerController.instance.playerData, so that object must exist when they are called.
 * The class keeps no state of its own. PlayNow and FirstTime_PlayedVsHuman use PlayerPrefs keys to
 * tell a first occurrence from later ones, while the other FirstTime methods have no such check
 * and log on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
public class AnalyticsController : MonoSingleton<AnalyticsController>
{
    /// <summary>
    /// Adds no setup of its own beyond the MonoSingleton base initialisation.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }

    public void PlayNow()
    {
        print("click play now");
        //send analytics
        Analytics.CustomEvent("User clicked play now", new Dictionary<string, object>
        {
            { "username", GamePlayerController.instance.playerData.userName }
        });

        //facebook analytics
        string eventName = string.Empty;
        // The key's presence, not its value, marks an earlier click. The first call logs
        // PlayNow_FirstTime and sets the key, so every later call logs PlayNow. The Unity event
        // above is sent on every call either way.
        if (PlayerPrefs.HasKey("FT_PlayNow"))
        {
            eventName = "PlayNow";
        }
        else
        {
            eventName = "PlayNow_FirstTime";
            // Unity writes PlayerPrefs to disk on quit unless Save is called, so a crash before
            // then can make the next launch log the first-time event again.
            PlayerPrefs.SetInt("FT_PlayNow", 1);
        }
        Facebook.Unity.FB.LogAppEvent(eventName, null, new Dictionary<string, object> {
                { "fb_description", "User click on play now"}
            });
    }

    public void Day1Retention()
    {
        string description = "User came back within 24h of registration";
        // The same event name goes to both backends, so the Facebook and Unity records share one
        // key.
        string ev = "fb_mobile_1_day_retention";
        Facebook.Unity.FB.LogAppEvent(ev, null, new Dictionary<string, object> {
                { "fb_description", description}
            });
        Analytics.CustomEvent(ev, new Dictionary<string, object>{
            { "username", GamePlayerController.instance.playerData.userName}});
    }

    public void Day7Retention()
    {
        string description = "User came back after 24h of registration";
        string ev = "fb_mobile_7_day_retention";
        Facebook.Unity.FB.LogAppEvent(ev, null, new Dictionary<string, object> {
                { "fb_description", description}
            });
        Analytics.CustomEvent(ev, new Dictionary<string, object> {
            { "username", GamePlayerController.instance.playerData.userName}});
    }

    /// <summary>
    /// There is no PlayerPrefs guard here, so each call logs again. The Facebook description embeds
    /// the username as text.
    /// </summary>
    public void FirstTime_PlayedVsRankedBot()
    {
        Facebook.Unity.FB.LogAppEvent("FirstTimePlay_Vs_RankedBot", null, new Dictionary<string, object> {
                    { "fb_description",
                        "User "+GamePlayerController.instance.playerData.userName+" played vs ranked bot first time" }
                });
        Analytics.CustomEvent("FirstTimePlay_Vs_RankedBot", new Dictionary<string, object>{
            { "username", GamePlayerController.instance.playerData.userName}});
    }

    /// <summary>
    /// The Facebook description is fixed text without the username; only the Unity event carries
    /// it.
    /// </summary>
    internal void AppInviteSent()
    {
        Facebook.Unity.FB.LogAppEvent("AppInviteSent", null, new Dictionary<string, object> {
                { "fb_description", ("app invite sent") }});
        Analytics.CustomEvent("AppInviteSent", new Dictionary<string, object> {
            { "username", GamePlayerController.instance.playerData.userName}});
    }

    public void FirstTime_PlayedVsHuman()
    {
        // The flag is set before logging, so later calls send nothing. The event names differ:
        // Facebook gets FirstTimePlay_Vs_Human and Unity gets FirstTime_PlayedVsHuman.
        if (!PlayerPrefs.HasKey("FT_PlayVsHuman"))
        {
            PlayerPrefs.SetInt("FT_PlayVsHuman", 1);
            Facebook.Unity.FB.LogAppEvent("FirstTimePlay_Vs_Human", null, new Dictionary<string, object> {
                { "fb_description",
                    "User "+GamePlayerController.instance.playerData.userName+" played vs human first time" }
            });
            Analytics.CustomEvent("FirstTime_PlayedVsHuman", new Dictionary<string, object> { { "username", GamePlayerController.instance.playerData.userName } });
        }
    }

    internal void Purchase(float price, string currencyCode,Dictionary<string, object> iapParameters)
    {
        // Only Facebook receives purchases; price, currency code and parameters are passed through
        // unchanged.
        Facebook.Unity.FB.LogPurchase(price, currencyCode, iapParameters); //send iap to fb
    }

    public void FirstTime_PlayedVsTrainer()
    {
        Facebook.Unity.FB.LogAppEvent("FirstTimePlay_Vs_Trainer", null, new Dictionary<string, object> {
                    { "fb_description", "User "+GamePlayerController.instance.playerData.userName+" played vs trainer first time" }
                });
        //send analytics
        Analytics.CustomEvent("FirstTimePlay_Vs_Trainer", new Dictionary<string, object>
        {
            { "username", GamePlayerController.instance.playerData.userName }
        });
    }

    public void FirstTime_OpenCrate()
    {
        Facebook.Unity.FB.LogAppEvent("FirstTime_OpenCrate", null, new Dictionary<string, object> {
                    { "fb_description", "User "+GamePlayerController.instance.playerData.userName+" opened crate first time" }
                });

        //send analytics
        Analytics.CustomEvent("FirstTime_OpenCrate", new Dictionary<string, object>
        {
            { "username", GamePlayerController.instance.playerData.userName }
        });
    }

    public void OpenCrate()
    {
        Facebook.Unity.FB.LogAppEvent("OpenCrate", null, new Dictionary<string, object> {
                    { "fb_description", "User "+GamePlayerController.instance.playerData.userName+" opened crate" }
                });

        //send analytics
        Analytics.CustomEvent("OpenCrate", new Dictionary<string, object>
        {
            { "username", GamePlayerController.instance.playerData.userName }
        });


    }

    internal void Day1_5Battles()
    {
        string description = "5 Battles first day";
        string ev = "fb_mobile_5_battles_first_day";
        Facebook.Unity.FB.LogAppEvent(ev, null, new Dictionary<string, object> {
                        { "fb_description", description}
                    });
        // The Unity event is named by the description text rather than by ev, so the two backends
        // record it under different names.
        Analytics.CustomEvent(description, new Dictionary<string, object>{
            { "username", GamePlayerController.instance.playerData.userName}});
    }

    internal void Day28_20Battles()
    {
        string description = "20 Battles Total before 28 days";
        string ev = "fb_mobile_20_battles_before_28_days";
        Facebook.Unity.FB.LogAppEvent(ev, null, new Dictionary<string, object> {
                        { "fb_description", description}
                    });
        // As in Day1_5Battles, Unity gets the description as its event name.
        Analytics.CustomEvent(description, new Dictionary<string, object>{
            { "username", GamePlayerController.instance.playerData.userName}});
    }

    public void BattleEnded(BattleResult result)
    {
        string mode = string.Empty;
        // Offline with a non-empty rankedBotName gives VsBotRanked, and offline with an empty name
        // leaves mode as an empty string. Online always gives VsHumanRanked.
        if (PhotonNetwork.offlineMode)
        {
            if (GameController.instance.photonConnectionController.rankedBotName != string.Empty)
            {
                mode = "VsBotRanked";
            }
        }
        else
        {
            mode = "VsHumanRanked";
        }
        // winning_ships needs at least three entries or the indexing throws. Each round's value is
        // sent as its own parameter alongside the win flag.
        Analytics.CustomEvent("BattleEnded", new Dictionary<string, object>
        {
            { "username", GamePlayerController.instance.playerData.userName },
            { "type", mode },
            {"isWin", result.isWin },
            { "Round1", result.winning_ships[0] },
            { "Round2", result.winning_ships[1] },
            { "Round3", result.winning_ships[2] },
        });

    }
}
