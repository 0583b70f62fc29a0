using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Matches, from the menu's battle buttons to the result.
public class MatchTests : GameTest
{
    static ConnectionController Connection => GameController.instance.photonConnectionController;
    static string Comment => Label("GUI/commentText");

    // The comment text each half second for the given time.
    static List<string> Watch(float seconds)
    {
        var seen = new List<string>();
        for (float t = 0; t < seconds; t += 0.5f) { EngineHost.Run(0.5f); if (seen.LastOrDefault() != Comment) seen.Add(Comment); }
        return seen;
    }

    [Fact]
    public void RankedSearchQueuesInARoomThenFallsBackToABot()
    {
        string me = PlayAsGuest();
        Server.Rooms.Clear(); // rooms left in the queue by earlier tests' searches
        Do("call GameController ConnectToGame", "wait 2");
        Assert.StartsWith("Searching for opponent", Label("GUI/Searching/searchingLabel"));
        Assert.Equal("Estimated Time: 33s", Label("GUI/Searching/estTimeLabel"));
        Assert.Contains(Server.Rooms, r => r.Owner == me && r.Name == PhotonNetwork.room.name);
        Assert.False(PhotonNetwork.offlineMode);

        Do("wait 30");
        Assert.Null(Enemy); // still waiting
        Do("wait 15");
        string bot = Connection.rankedBotName;
        Assert.NotEqual("", bot);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(Enemy.isAI);
        Assert.Equal(bot, Label("InGameHud/playerHuds/opponentName"));
        Assert.Equal(me, Label("InGameHud/playerHuds/playerName"));
        Assert.Equal(MatchState.InProgress, GameController.instance.currentMatchState);
    }

    [Fact]
    public void RankedSearchOfAPowerUserConnectsAndQueuesAgainAfterTheWait()
    {
        string me = PlayAsGuest();
        User(me).IsPowerUser = true;
        Server.Rooms.Clear();
        Do("call ServerController GetUserData true", "call GameController ConnectToGame", "wait 2");
        string first = PhotonNetwork.room.name;
        Do("wait 40");
        Assert.False(PhotonNetwork.offlineMode);
        Assert.Equal("", Connection.rankedBotName);
        Assert.NotEqual(first, PhotonNetwork.room?.name);
        Assert.Contains(Server.Rooms, r => r.Owner == me && r.Name == PhotonNetwork.room.name);
    }

    [Fact]
    public void PracticeVsAIStartsAMatchAgainstTheTrainer()
    {
        string me = PlayAsGuest();
        Do("call GameController EnterPracticeMenu");
        Assert.Contains("PRACTICE VS AI", Screen);
        Do("call GameController StartPracticeVsAI", "wait 8");
        Assert.Equal("Go!", Comment);
        Assert.Equal("Trainer", Label("InGameHud/playerHuds/opponentName"));
        Assert.Equal(me, Label("InGameHud/playerHuds/playerName"));
        Assert.True(Find("PlayerShip1").activeInHierarchy && Find("Offline_AI").activeInHierarchy);
        Assert.True(Enemy.isAI && Enemy.ship != null && Mine.ship != null);
        Assert.Equal("", Connection.rankedBotName);
        Assert.Equal(GameController.GameState.InMatch, GameController.instance.gameState);
    }

    [Fact]
    public void CustomRoomIsCreatedUnderTheTypedName()
    {
        PlayAsGuest();
        Do("call GameController EnterPracticeMenu", "call GUIController OnEnterRoomMakingMenu",
           "type roomNameInput pilots-only", "call RoomMaking JoinRoom", "wait 1");
        Assert.Equal("Custom room created, \nWaiting for player 2.", Label("RoomMaking/commentLabel"));
        Assert.Equal("pilots-only", PhotonNetwork.room.name);
        Assert.False(PhotonNetwork.room.visible);
        Assert.Equal("pilots-only", PlayerPrefs.GetString("CustomRoomName"));
        Assert.Equal(MatchType.Custom, Connection.matchSettings.type);

        // Escape leaves the room: another one can be made.
        Do("key Escape", "call GameController EnterPracticeMenu", "call GUIController OnEnterRoomMakingMenu", "type roomNameInput second", "call RoomMaking JoinRoom", "wait 1");
        Assert.Equal("second", PhotonNetwork.room.name);
    }

    [Fact]
    public void CustomRoom_EmptyNameIsRejectedWithoutConnecting()
    {
        PlayAsGuest();
        Do("call GameController EnterPracticeMenu", "call GUIController OnEnterRoomMakingMenu", "call RoomMaking JoinRoom", "wait 1");
        Assert.Equal("Room name is empty.", Label("RoomMaking/commentLabel"));
        Assert.False(PhotonNetwork.connected);
        Assert.Null(PhotonNetwork.room);
        Assert.False(PlayerPrefs.HasKey("CustomRoomName"));
    }

    [Fact]
    public void CountdownThenTheChosenShipAndANewChoiceEachRound()
    {
        PlayAsGuest();
        Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 1");
        Assert.True(Find("FleetMenu/child").activeInHierarchy);
        Do("click FleetMenu/child/Ships/Ship4");
        string chosen = Label("FleetMenu/child/selectedName");
        List<string> countdown = Watch(7.5f);
        Assert.Equal(new[] { "Get Ready", "3", "2", "1", "Go!" }, countdown.Where(s => s != "").ToArray());
        Assert.False(Find("FleetMenu/child").activeInHierarchy);
        Assert.Equal(4, Mine.shipData.id);
        Assert.NotEqual("", chosen);

        // The player's ship is destroyed: a new round, the used ship can't be picked again.
        Do("call PlayerShip1 GetHit 1e4", "wait 3");
        Assert.True(Find("FleetMenu/child").activeInHierarchy);
        Assert.False(Find("FleetMenu/child/Ships/Ship4").GetComponent<BoxCollider>().enabled);
        Do("click FleetMenu/child/Ships/Ship4");
        Assert.NotEqual(chosen, Label("FleetMenu/child/selectedName"));
        Assert.Equal(new[] { "Get Ready", "3", "2", "1", "Go!" }, Watch(7.5f).Where(s => s != "").ToArray());
        Assert.Equal(0, Mine.shipData.id);
    }

    [Fact]
    public void TheJoystickTurnsAndFliesTheShip()
    {
        Practice(clear: true); // no asteroid to stop the ship on its way up
        BorderController.instance.CancelInvoke(); // the ship stops at the top wall: a border turned to Bounce would kick it back
        Vector3 start = Mine.transform.position;
        Do("stick 0 1", "wait 1.5");
        Vector3 end = Mine.transform.position;
        Assert.True(end.y - start.y > 2, "moved up from " + start + " to " + end);
        Assert.True(Mine.transform.up.y > 0.9f);
        System.IO.TextWriter old = System.Console.Out, log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try { Do("stick 0 0", "wait 3"); } finally { System.Console.SetOut(old); }
        Assert.True(Mine.GetComponent<Rigidbody2D>().velocity.magnitude < 1);
        Assert.Contains("fade out \"" + Mine.shipData.engineSound + "\" on PlayerShip1", log.ToString()); // the engine falls silent once the stick is let go
    }

    // Each ship, chosen in the fleet menu, fires its small then its big projectile type at the
    // trainer held in its line; each type does what its class does, held for a second.
    [Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4), InlineData(5), InlineData(6), InlineData(7), InlineData(8)]
    public void EachShipsTwoProjectileTypesDoWhatTheirClassesDo(int ship)
    {
        Practice(ship, clear: true);
        Assert.Equal(ship, Mine.shipData.id);
        foreach (string button in new[] { "shootButtonSmall", "shootButtonBig" })
        {
            ShipData d = Mine.shipData;
            int index = button == "shootButtonSmall" ? d.projectile_small_index : d.projectile_big_index;
            // The trainer starts each shot at full HP: its regen would hide a small hit.
            float enemyHp = Enemy.shipData.hp = Enemy.shipData.max_hp, hp = d.hp = d.max_hp / 2f, speed = d.max_speed;
            Vector3 at = Mine.transform.position;
            bool held = false;
            Enemy.transform.position = at + Mine.transform.up * 3; // in reach of a beam that picks its target as it fires
            Find(button).SendMessage("OnPress", true); // the host's press and click, looked at before the frame runs
            Find(button).SendMessage("OnClick");
            Projectile shot = UnityEngine.Object.FindObjectsOfType<Projectile>().First(p => p._owner == Mine && p.name == "Projectile" + index + "(Clone)");
            Vector3 ahead = shot.transform.position - at + Mine.transform.up * 3; // the trainer, held in the shot's line
            for (int i = 0; i < 125; i++)
            {
                Enemy.transform.position = Mine.transform.position + ahead;
                Enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // held: a wall's bounce could carry it out of a beam's reach in a frame
                Enemy.shipData.energy = 0; // the trainer fires nothing back
                Do("wait 0.02");
                if (i == 0 && shot) ahead = shot.transform.position - Mine.transform.position + Mine.transform.up * 3; // a gun's bullets leave from its first shot
                if (i == 50 && shot is ProjectileClusterBomb) ahead = shot.transform.position - Mine.transform.position + Mine.transform.up * 5; // the bomb bursts here: its bomblets fly out to the trainer
                if (i == 45) held = Mine.isShielded || d.max_speed > speed || Mine.ship.GetComponentInChildren<SpriteRenderer>().color.a == 0.5f;
                if (i == 50) Do("release " + button);
            }
            switch (shot)
            {
                case ProjectileShield or ProjectileSpeedBoost or ProjectileInvisibility: Assert.True(held, shot.GetType() + " did not last"); break;
                case ProjectileHealSelf: Assert.True(d.hp > hp); break;
                case ProjectileTeleport: Assert.True(Vector3.Distance(at, Mine.transform.position) > 3); break;
                case ProjectileHook: Assert.True(Enemy.shipData.hp < enemyHp && Vector3.Distance(at, Mine.transform.position) > 1, "no pull"); break; // hooked past its reach (8), the ship is pulled to the trainer
                default: Assert.True(Enemy.shipData.hp < enemyHp, shot.GetType() + " (" + index + ") did no damage"); break;
            }
        }
    }

    // The short ray's beam stops at the trainer's shield (facing the player) with an asteroid between.
    [Fact]
    public void TheShortRayStopsAtAShieldWithAnAsteroidBetween()
    {
        Practice(3, clear: true); // Yeaht: the short ray
        Vector3 at = Mine.transform.position, up = Mine.transform.up;
        AsteroidController.instance.SpawnAsteroid(0, at + up * 3);
        float nearest = 99;
        for (int i = 0; i < 30; i++)
        {
            Enemy.transform.position = at + up * 7;
            Enemy.transform.rotation = Mine.transform.rotation * Quaternion.Euler(0, 0, 180); // its shield: 4 to 8 ahead of the player
            AsteroidController.instance.asteroids[0].transform.position = at + up * 3;
            if (i == 0) { Enemy.Shoot(6, Enemy.transform); Do("press shootButtonSmall"); }
            Do("wait 0.02");
            foreach (ProjectileShortRandomRay ray in UnityEngine.Object.FindObjectsOfType<ProjectileShortRandomRay>().Where(r => r._owner == Mine))
                nearest = Mathf.Min(nearest, Vector3.Distance(at, ray.to.position));
        }
        Assert.True(nearest < 5, "the beam ends " + nearest + " ahead"); // at the trainer (7) when the asteroid is taken for the hit
    }

    // The trainer's held shots: its ball of steel charges for its wait time, whatever the player's
    // buttons, then flies; its cluster bomb bursts.
    [Fact]
    public void TheTrainersHeldShotsGoOffAfterItsWait()
    {
        Practice(clear: true);
        Enemy.Shoot(9, Enemy.transform);
        ProjectileBallOfSteel ball = UnityEngine.Object.FindObjectsOfType<ProjectileBallOfSteel>().First(b => b._owner == Enemy);
        Do("wait 0.5");
        Assert.Equal(ProjectileBallOfSteel.State.Charging, ball.state);
        Do("wait 3");
        Assert.Equal(ProjectileBallOfSteel.State.Shot, ball.state);

        Enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // its bomb flies 5 s, past the wait
        Enemy.Shoot(5, Enemy.transform); // its cluster bomb, let go after the same wait, bursts
        ProjectileClusterBomb bomb = UnityEngine.Object.FindObjectsOfType<ProjectileClusterBomb>().First(b => b._owner == Enemy);
        bool burst = false;
        for (int i = 0; i < 175 && !burst; i++) { Do("wait 0.02"); burst = bomb.clusters.Any(c => c && c.GetComponent<Collider2D>().enabled); }
        Assert.True(burst);
    }

    // Shots that end early: a shield hit for a bullet this client no longer (or not yet) has, a teleport
    // without the energy, a cluster burst fired by its toggle under a parent with no body.
    [Fact]
    public void ShotsThatEndEarlyLeaveNothingBehind()
    {
        Practice(1, clear: true); // Fatso Blue Small: the machine gun
        Do("press shootButtonSmall", "release shootButtonSmall"); // one bullet, id 0
        UnityEngine.Object.FindObjectsOfType<ProjectileMachineGun>().First(g => g._owner == Mine).MachineGunSingleHitRPC(true, 0, 0, 1);

        Mine.shipData.energy = 0;
        Projectile teleport = PhotonNetwork.Instantiate("Projectile7", Mine.transform.position, Mine.transform.rotation, 0).GetComponent<Projectile>();
        teleport.Shoot(Mine);
        Do("wait 0.1");
        Assert.True(teleport == null);

        GameObject bomb = new GameObject("bomb"), part = new GameObject("0", typeof(Rigidbody2D));
        bomb.SetActive(false);
        bomb.transform.parent = new GameObject("no body").transform;
        part.transform.parent = bomb.transform;
        part.transform.localPosition = Vector3.right;
        ClusterSingle cluster = part.AddComponent<ClusterSingle>();
        cluster.projectileData = new ProjectileData();
        cluster.renderers = new Renderer[0];
        ClusterExplosion burst = bomb.AddComponent<ClusterExplosion>();
        burst.clusters = new[] { cluster };
        burst.test = true;
        bomb.SetActive(true);
        Do("wait 0.1");
        Assert.True(part.GetComponent<Rigidbody2D>().velocity.x > 0);
    }

    [Fact]
    public void DamageThenADeathScoresAKillAndStartsTheNextRound()
    {
        Practice(clear: true); // no power-up for the trainer to pick up after "Go!"
        int max = Enemy.shipData.max_hp;
        Do("call Offline_AI GetHit 41.0");
        Assert.Equal(max - 41 + "/" + max, Label("InGameHud/playerHuds/enemyHp/label"));
        Assert.Contains("enemyHudText > -41", Screen);

        Do("call Offline_AI GetHit 1e4", "wait 0.5");
        Assert.True(Enemy.ship == null);
        Assert.Equal("1", Label("InGameHud/scores/playerScore"));
        Assert.Equal("0", Label("InGameHud/scores/enemyScore"));
        Assert.Equal(1, Mine.kills);
        Assert.Equal(Mine.shipData.id, GamePlayerController.instance.battleResult.winning_ships[0]);
        Assert.NotNull(GameObject.Find("Big Bang(Clone)"));

        Do("wait 8.5"); // the next round's ship, seen before "Go!" (after it, a power-up may take HP)
        Assert.NotNull(Enemy.ship);
        Assert.Equal(Enemy.shipData.max_hp, Enemy.shipData.hp);
        Do("wait 0.5");
        Assert.Equal("Go!", Comment);
    }

    // Three deaths of one side end the match; hits between rounds (the countdown) don't count.
    [Theory]
    [InlineData("Offline_AI", "Victory!", "3", "0")]
    [InlineData("PlayerShip1", "Defeat!", "0", "3")]
    public void Rounds_ThreeDeathsOfOneSideDecideTheMatch(string loser, string result, string playerScore, string enemyScore)
    {
        Practice();
        string winner = loser == "PlayerShip1" ? "Offline_AI" : "PlayerShip1";
        for (int round = 1; round < 3; round++)
        {
            Do("wait 1.5", "call " + loser + " GetHit 1e4", "wait 3");
            Do("call " + winner + " GetHit 1e4", "wait 6.2"); // during the countdown: no effect
            Assert.Equal("Go!", Comment);
            Assert.Equal(GameResult.None, GamePlayerController.instance.playerData.lastGameResult);
            Assert.Equal(round, Find(loser).GetComponent<GameShipController>().numOfDeadShips);
            Assert.Equal(0, Find(winner).GetComponent<GameShipController>().numOfDeadShips);
        }
        Do("wait 1.5", "call " + loser + " GetHit 1e4");
        Do("wait 2");
        Assert.Equal(result, Comment);
        Assert.Equal(playerScore, Label("InGameHud/scores/playerScore"));
        Assert.Equal(enemyScore, Label("InGameHud/scores/enemyScore"));
        Assert.True(Find("GUI/GameOver").activeInHierarchy);
        Assert.Equal(MatchState.None, GameController.instance.currentMatchState);
    }

    [Fact]
    public void ARankedLossIsReportedAndShowsTheNewRank()
    {
        // The Battle button; nobody joins, so a ranked bot plays after 32 to 38 s; its countdown ends by 47 s.
        // The first death comes after "Go!" too: the bot could kill the player in a longer fight.
        string me = PlayAsGuest();
        Server.Rooms.Clear();
        Do("call GameController ConnectToGame");
        for (int i = 0; i < 94 && Comment != "Go!"; i++) Do("wait 0.5");
        Assert.Equal(1000, User(me).Rank);
        // Each death comes 1.5 s after "Go!": "Go!" is cleared 1 s after it shows, and would wipe a result shown sooner.
        for (int round = 1; round <= 3; round++) Do("wait 1.5", "call PlayerShip1 GetHit 1e4", "wait 9.5");
        Assert.Equal("Defeat!\nNew Rank: 984(-16)", Comment);
        Assert.Equal(984, User(me).Rank);
        Assert.Equal(1, User(me).GamesPlayed);
        Assert.Equal(984, PlayerPrefs.GetInt("Rank"));
        Assert.True(Find("GUI/GameOver").activeInHierarchy);
        Do("click \"Restart Button\"", "wait 3"); // PLAY AGAIN: a new search
        Assert.StartsWith("Searching for opponent", Label("GUI/Searching/searchingLabel"));
    }

    // The trainer's hit points scale with the player's rank: (rank / 1200)^4, and it starts at full HP.
    [Fact]
    public void AIShip_HPScalesWithThePlayersRank()
    {
        string me = PlayAsGuest();
        User(me).Rank = 2400;
        Start(); // a later start: logs in and reads the rank from the server
        Do("wait 3", "call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 8");
        Assert.Equal(2400, GamePlayerController.instance.playerData.rank);
        int expected = LocalShipDataBase.instance.GetServerShip(Enemy.shipData.id).max_hp * 16;
        Assert.Equal(expected, Enemy.shipData.max_hp);
        Assert.EndsWith("/" + expected, Label("InGameHud/playerHuds/enemyHp/label")); // a power-up may take HP from "Go!" on
    }

    // A server that lists its ships the other way round: after the first ship is lost, the next free one is chosen.
    [Fact]
    public void TheNextRoundChoosesAFreeShipWhateverTheServersOrder()
    {
        PlayAsGuest();
        LocalShipDataBase.instance.serverShips.Reverse();
        Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 8.5");
        Assert.Equal(8, Mine.shipData.id); // the first slot's
        Do("call PlayerShip1 GetHit 1e4", "wait 11");
        Assert.Equal(7, Mine.shipData.id);
    }

    // A fourth pick of the trainer's ship in a session starts over instead of recursing without end.
    [Fact]
    public void AIShip_PicksStartOverOnceAllThreeAreUsed()
    {
        PlayAsGuest();
        for (int i = 0; i < 4; i++) Do("call LocalShipDataBase GetRandomAIShip");
        Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 8");
        Assert.InRange(Enemy.shipData.id, 1, 3);
    }

    // Fleet slots 0..2 are saved as ShipID_1..3 (-1: empty) and read back on the next start.
    [Fact]
    public void Fleet_SlotsAreSavedInPlayerPrefsAndRestored()
    {
        PlayAsGuest();
        Assert.Equal(new[] { 0, 1, 2 }, Enumerable.Range(1, 3).Select(i => PlayerPrefs.GetInt("ShipID_" + i)).ToArray());
        GamePlayerController.instance.SetFleetShip(1, 5);
        GamePlayerController.instance.RemoveFleetShip(2);
        Assert.Equal(new[] { 0, 5, -1 }, Enumerable.Range(1, 3).Select(i => PlayerPrefs.GetInt("ShipID_" + i)).ToArray());
        Start();
        Do("wait 3");
        Assert.Equal(new[] { 0, 5, -1 }, GamePlayerController.instance.playerData.fleet.Select(s => s.id).ToArray());
        Assert.Equal("The Titanic", GamePlayerController.instance.playerData.fleet[1].name);
    }
}
