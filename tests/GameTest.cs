using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does: a fresh engine, a PlayerPrefs file of its own,
// the game server stand-in in-process, scene 0 loaded; then the host's commands drive it.
public abstract class GameTest : IDisposable
{
    protected static readonly GameServer.Server Server = GameServer.Server.Start(0);
    protected readonly Commands Cmd = new Commands();
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Start();
    }

    // A start of the program: the engine anew, with this test's prefs file and the same server.
    protected void Start()
    {
        EngineHost.Reset();
        SceneSetup.Install(Server.Url);
        EngineHost.LoadScene(0);
        EngineHost.Run(1);
    }

    protected string Do(params string[] lines) => string.Join("\n", lines.Select(Cmd.Run).Where(o => o != ""));
    protected static string Screen => Commands.Screen();
    protected static string Label(string path) => Commands.Find(path).GetComponent<UILabel>().text;
    protected static GameObject Find(string path) => Commands.Find(path);

    // The first start as a guest, which most tests start from: a guest account and the main menu, with the
    // tutorial tapped through as by a player who has seen it; returns the player's name.
    protected string PlayAsGuest()
    {
        Do("call ServerController OnPlayAsGuest", "wait 3");
        foreach (string step in new[] { "MainMenuStep1GotIt", "MainMenuStep2GotIt", "InGameStep1GotIt", "InGameStep2GotIt", "InGameStep3GotIt" })
            Do("call GUI/Tutorial " + step);
        return Label("Header/username");
    }

    protected GameServer.User User(string name) => Server.Users[name];

    protected static GameShipController Mine => GamePlayerController.instance.playerShipController;
    protected static GameShipController Enemy => GamePlayerController.instance.enemyShipController;

    // The way into a practice match vs the AI, with the ship chosen in the fleet menu during the
    // countdown (else a random one); waits until the countdown is over ("Go!"). With clear, the
    // arena is cleared before the first power-up (5 s at the soonest): a bonus one changes a
    // ship's speeds and regen for 5 s.
    protected string Practice(int ship = -1, bool clear = false)
    {
        string name = PlayAsGuest();
        Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 3");
        if (clear) ClearArena();
        if (ship >= 0) Do("click GUI/FleetMenu/child/Ships/Ship" + ship); // 2: Big Blue (plain shots), 5: The Titanic (500 HP)
        Do("wait 5");
        return name;
    }

    // An arena left to the two ships: no asteroid in the way, no power-up there or to come.
    protected static void ClearArena()
    {
        foreach (Asteroid a in AsteroidController.instance.asteroids.Where(a => a != null)) a.gameObject.SetActive(false);
        foreach (GamePowerUp pu in GamePowerUpController.instance.activePowerUps.Values) pu.gameObject.SetActive(false);
        GamePowerUpController.instance.StopAllCoroutines();
    }

    public void Dispose() => File.Delete(PrefsFile);
}
