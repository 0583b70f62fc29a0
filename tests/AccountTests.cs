/*
 * Drives the game through its account flows: a first start as a guest, signing up with or linking
 * game services, logging in, registering, retrying after a failed login, the volume settings,
 * clearing local data and the back key in each state. The game-services identity comes from the
 * GAME_SERVICES_NAME and GAME_SERVICES_ID environment variables, which SignInAs sets and the
 * explicit Dispose clears, so one test's identity is gone before the next test runs. Server
 * accounts get a GUID suffix so that names from different tests don't collide. Several tests call
 * Start() partway through to check what a later start recovers from PlayerPrefs and the server.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest, IDisposable
{
    // A game-services player of this test's own (the server is shared by all tests).
    static string SignInAs(string name)
    {
        // The suffix is the first six hex digits of a new GUID, so "Ace" becomes something like
        // "Ace3f9a1c"; the tests later compare a server account's GoogToken with the "id-" form
        // set here.
        name += Guid.NewGuid().ToString("N").Substring(0, 6);
        Environment.SetEnvironmentVariable("GAME_SERVICES_NAME", name);
        Environment.SetEnvironmentVariable("GAME_SERVICES_ID", "id-" + name);
        return name;
    }

    /// <summary>
    /// Both variables are removed first, because setting one to null deletes it from the process
    /// environment; only then does the call go on to the Dispose reached without the interface.
    /// </summary>
    void IDisposable.Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SERVICES_NAME", null);
        Environment.SetEnvironmentVariable("GAME_SERVICES_ID", null);
        Dispose();
    }

    /// <summary>
    /// activeInHierarchy is false when the object or any of its parents is inactive, so a window
    /// inside a hidden panel counts as not shown.
    /// </summary>
    static bool Shown(string path) => Find(path).activeInHierarchy;

    [Fact]
    public void FirstStartAsGuestRegistersAndShowsTheMainMenu()
    {
        Assert.Contains("PLAY AS GUEST", Screen);
        // The returned name is the key looked up in Server.Users and the value expected in the
        // Username pref.
        string name = PlayAsGuest();
        Assert.True(Server.Users.ContainsKey(name));
        Assert.Equal("500", Label("Header/credits"));
        Assert.Equal(name, PlayerPrefs.GetString("Username"));
        Assert.NotEqual("1234", User(name).Password); // each guest's password is its own
        Assert.Equal(10, PlayerPrefs.GetInt("CreditsToCrystals")); // the server's setting, from the user data
    }

    [Fact]
    public void SignUpWithGameServicesRegistersTheLinkedAccount()
    {
        string name = SignInAs("Ace");
        Do("call ServerController OnSignUpWithGoogle", "wait 3");
        Assert.Equal(name, Label("Header/username"));
        // GoogToken has to equal the GAME_SERVICES_ID value that SignInAs set, which shows that
        // the identity reached the server.
        Assert.Equal("id-" + name, User(name).GoogToken);
        Assert.Equal(1, PlayerPrefs.GetInt("UseGoogleServices"));
        Assert.False(Shown("GUI/SignUpOrGuest"));
    }

    [Fact]
    public void ALaterStartLogsInAgainAndAFailedLoginOffersARetry()
    {
        string name = PlayAsGuest();
        string password = User(name).Password;
        Start();
        Do("wait 3");
        Assert.Equal(name, Label("Header/username"));
        Assert.DoesNotContain("PLAY AS GUEST", Screen);

        // Changing the password on the server side makes the stored password fail at the next
        // start.
        User(name).Password = "changed elsewhere";
        Start();
        Do("wait 3");
        Assert.Contains("Login Failed.", Label("GUI/commentText"));
        Assert.Equal("Try Again?", Label("ConfirmationWindow/InfoLabel"));
        Assert.Equal("", Label("Header/username"));

        // The password is put back before the retry is confirmed, so the retry logs in and the
        // main menu shows.
        User(name).Password = password;
        Do("call ConfirmationWindow OnConfirm", "wait 3");
        Assert.Equal(name, Label("Header/username"));
        Assert.True(Shown("GUI/MainMenu"));
    }

    [Fact]
    public void LogInFromTheLoginWindowSwitchesToThatAccount()
    {
        string guest = PlayAsGuest();
        string other = "Pilot" + Guid.NewGuid().ToString("N").Substring(0, 6);
        // The account is made directly on the server, so the login window logs into an existing
        // account rather than registering one.
        Server.CreateUser(other, "secret", other + "@mail.example");
        // A wrong password first: the window says so, with no quit question, and the guest stays.
        Do("click \"Register Button\"", "type usernameInput " + other, "type passwordInput wrong",
           "call LoginWindow OnAcceptLogin", "wait 3");
        Assert.Equal("Login failed.", Label("LoginWindow/commentLabel"));
        Assert.False(Shown("ConfirmationWindow"));
        Assert.Equal(guest, Label("Header/username"));
        // Only the password is typed again; the username is still in its field from the failed
        // attempt.
        Do("type passwordInput secret", "call LoginWindow OnAcceptLogin", "wait 3");
        Assert.Equal(other, Label("Header/username"));
        // The typed password is stored locally, so later starts log in with it instead of the
        // guest's.
        Assert.Equal("secret", PlayerPrefs.GetString("Password"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsRegistered"));
        Assert.False(Shown("Register Button"));
    }

    [Fact]
    public void RegisterFromTheLoginWindowRenamesTheGuestAccount()
    {
        string guest = PlayAsGuest();
        string name = "Pilot" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Do("click \"Register Button\"", "type usernameInput " + name, "type passwordInput pw&1+",
           "type emailInput " + name + "@mail.example", "call LoginWindow OnAccepRegister", "wait 3");
        Assert.Equal(name, Label("Header/username"));
        // Registering renames the guest's server entry instead of adding a second one, so the
        // guest's key is gone.
        Assert.False(Server.Users.ContainsKey(guest));
        // The '&' and '+' in the typed password have to arrive on the server unchanged.
        Assert.Equal("pw&1+", User(name).Password);
        Assert.Equal(1, PlayerPrefs.GetInt("IsRegistered"));
        Assert.False(Shown("Register Button"));
    }

    [Fact]
    public void SettingsLinkTheGuestToGameServicesThenSwitchAccounts()
    {
        string guest = PlayAsGuest();
        string first = SignInAs("Ace");
        Do("call GUI OnSettings", "call Settings OnClickGoogleLogIn");
        Assert.Equal("Do you want to use google services to save your progress?", Label("ConfirmationWindow/InfoLabel"));
        Do("call ConfirmationWindow OnConfirm", "wait 3");
        Assert.Equal(first, Label("Header/username"));
        Assert.False(Server.Users.ContainsKey(guest));
        Assert.Equal("id-" + first, User(first).GoogToken);

        // A second identity, with the device already linked, turns the same settings button into
        // an offer to switch accounts; the first account stays on the server.
        string second = SignInAs("Bee");
        Do("call GUI OnSettings", "call Settings OnClickGoogleLogIn");
        Assert.Equal("Do you want to switch google accounts?", Label("ConfirmationWindow/InfoLabel"));
        Do("call ConfirmationWindow OnConfirm", "wait 3");
        Assert.Equal(second, Label("Header/username"));
        Assert.Equal("id-" + second, User(second).GoogToken);
        Assert.True(Server.Users.ContainsKey(first));
    }

    [Fact]
    public void LinkingAGameServicesAccountInUseAsksThenLogsIntoIt()
    {
        string name = SignInAs("Ace");
        // An account that already holds this identity's token, with an empty password, so linking
        // the guest finds the identity in use.
        Server.CreateUser(name, "", name + "@players.example", "id-" + name);
        string guest = PlayAsGuest();
        Do("call GUI OnSettings", "call Settings OnClickGoogleLogIn", "call ConfirmationWindow OnConfirm", "wait 1");
        Assert.StartsWith("This account is already in use", Label("ConfirmationWindow/InfoLabel"));
        Assert.Equal(guest, Label("Header/username"));
        Do("call ConfirmationWindow OnConfirm", "wait 3");
        Assert.Equal(name, Label("Header/username"));
        Assert.Equal(1, PlayerPrefs.GetInt("UseGoogleServices"));
        // Switching to the existing account leaves the guest account on the server.
        Assert.True(Server.Users.ContainsKey(guest));
    }

    [Fact]
    public void LinkingFailsOnATakenNameAndTheGuestStaysUnlinked()
    {
        string name = SignInAs("Ace");
        // The name is taken by an ordinary account with no token, so linking fails instead of
        // offering a switch.
        Server.CreateUser(name, "secret", name + "@mail.example");
        string guest = PlayAsGuest();
        Do("call GUI OnSettings", "call Settings OnClickGoogleLogIn", "call ConfirmationWindow OnConfirm", "wait 1");
        Assert.Contains("already in use", Label("GUI/commentText"));
        Assert.Equal(0, PlayerPrefs.GetInt("UseGoogleServices"));
        // The failed link stores no switch, so the next start logs into the guest again.
        Start();
        Do("wait 3");
        Assert.Equal(guest, Label("Header/username"));
    }

    [Fact]
    public void VolumeSlidersAreSavedAndApplied()
    {
        PlayAsGuest();
        Do("call GUI OnSettings");
        // A new guest's music slider starts at 0.5.
        Assert.Contains("sliderMusic = 0.5", Screen);
        Do("type sliderMusic 0.2", "type sliderSoundFX 0.9");
        Assert.Equal(0.2f, PersistentAudioSettings.MusicVolume);
        Assert.Equal(0.9f, PersistentAudioSettings.MixerVolume);

        // The slider values are kept over a restart and put back on the sliders.
        Start();
        Do("wait 3", "call GUI OnSettings");
        Assert.Equal(0.2f, PersistentAudioSettings.MusicVolume);
        Assert.Contains("sliderMusic = 0.2", Screen);
        Assert.Contains("sliderSoundFX = 0.9", Screen);
    }

    [Fact]
    public void ClearDataAsksThreeTimesThenStartsAsNew()
    {
        PlayAsGuest();
        // The first confirm answers the first question; the second question asked is the "really
        // sure" one, and one more confirm after it clears the data.
        Do("call GUI OnSettings", "call Settings ClearData", "call ConfirmationWindow OnConfirm", "wait 0.1");
        Assert.Equal("Are you really sure you want to clear all local data?", Label("ConfirmationWindow/InfoLabel"));
        Do("call ConfirmationWindow OnConfirm", "wait 0.1", "call ConfirmationWindow OnConfirm", "wait 1");
        Assert.False(PlayerPrefs.HasKey("Username"));
        Assert.Contains("PLAY AS GUEST", Screen);
        Assert.False(Shown("GUI/MainMenu"));
    }

    [Fact]
    public void BackInEachStateAndTheRetryAndRestartButtons()
    {
        // Escape before any login offers a retry, and confirming it brings back the guest offer.
        Do("key Escape");
        Assert.Equal("Try Again?", Label("ConfirmationWindow/InfoLabel"));
        Do("call ConfirmationWindow OnConfirm", "wait 1");
        Assert.Contains("PLAY AS GUEST", Screen);

        string name = PlayAsGuest();
        // Escape in the dock and in the practice menu both go back to the main menu.
        Do("call GameController EnterDock", "key Escape");
        Assert.True(Shown("GUI/MainMenu"));
        Assert.False(Shown("GUI/Dock"));
        Do("call GameController EnterPracticeMenu", "key Escape");
        Assert.True(Shown("GUI/MainMenu"));
        Assert.False(Shown("GUI/Practice"));

        // A practice match played to its end (three deaths), then PLAY AGAIN: a new practice match.
        Do("call GameController StartPracticeVsAI", "wait 8");
        // Each round waits 11 s (1.5 s, then a hit of 10000, then 9.5 s), 33 s in all after the 8
        // s start.
        for (int round = 1; round <= 3; round++) Do("wait 1.5", "call PlayerShip1 GetHit 1e4", "wait 9.5");
        Assert.Contains("PLAY AGAIN", Screen);
        Do("click \"Restart Button\"", "wait 8");
        Assert.Equal("Go!", Label("GUI/commentText"));
        // The restarted match is again against the AI, offline.
        Assert.True(Enemy.isAI && PhotonNetwork.offlineMode);

        // Escape during a match asks before leaving, and confirming goes back to the main menu.
        Do("key Escape");
        Assert.Equal("Are you sure you want to leave the game?", Label("ConfirmationWindow/InfoLabel"));
        Do("call ConfirmationWindow OnConfirm", "wait 3");
        Assert.True(Shown("GUI/MainMenu"));

        // The retry button logs in again as the same guest.
        Do("click \"Retry Button\"", "wait 3");
        Assert.Equal(name, Label("Header/username"));

        // Escape at the main menu asks before quitting; cancelling leaves no quit request, and
        // confirming makes one.
        Do("key Escape");
        Assert.Equal("Are you sure you want to quit?", Label("ConfirmationWindow/InfoLabel"));
        Do("call ConfirmationWindow OnCancel");
        Assert.False(EngineHost.QuitRequested);
        Do("key Escape", "call ConfirmationWindow OnConfirm");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void RegisterWithATakenUsernameFailsAndKeepsBothAccounts()
    {
        // The wanted username already belongs to another server account, so the registration has
        // to fail.
        string taken = "Pilot" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Server.CreateUser(taken, "secret", taken + "@mail.example");
        string guest = PlayAsGuest();
        Do("click \"Register Button\"", "type usernameInput " + taken, "type passwordInput pw1",
           "type emailInput " + guest + "2@mail.example", "call LoginWindow OnAccepRegister", "wait 3");
        // The expected label ends with a space, which is part of the text shown.
        Assert.Equal("Registration failed. ", Label("LoginWindow/commentLabel"));
        Assert.Contains("already in use", Label("GUI/commentText"));
        // The failed registration leaves the other account's password as it was, and the guest
        // keeps its name both on screen and in the prefs.
        Assert.Equal("secret", User(taken).Password);
        Assert.Equal(guest, Label("Header/username"));
        Assert.Equal(guest, PlayerPrefs.GetString("Username"));
    }

    [Fact]
    public void RegisterWithABlankPasswordFailsAndTheNextStartStillLogsIn()
    {
        string guest = PlayAsGuest();
        string password = User(guest).Password;
        // No password is typed, so the registration is sent with a blank one.
        Do("click \"Register Button\"", "type usernameInput " + guest + "x", "type emailInput " + guest + "@mail.example",
           "call LoginWindow OnAccepRegister", "wait 3");
        Assert.Equal("Registration failed. ", Label("LoginWindow/commentLabel"));
        // The failed registration leaves the guest's server password as it was, so the stored one
        // still works at the next start.
        Assert.Equal(password, User(guest).Password);
        Start();
        Do("wait 3");
        Assert.Equal(guest, Label("Header/username"));
    }
}
