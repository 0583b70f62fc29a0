using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// What happens inside a practice match (emotes, power-ups, asteroids, border,
// spawn shields, the AI, camera and HUD, analytics) and the effect components of the scene.
public class ArenaTests : GameTest
{
    static string Log(Action run)
    {
        TextWriter old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { run(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    [Fact]
    public void AnEmoteShowsOverThePlayersShipForAWhile()
    {
        Practice();
        Do("click \"GUI/InGameHud/Emote Button\"");
        Assert.True(Find("GUI/InGameHud/Emotes").activeSelf);
        Do("click GUI/InGameHud/Emotes/Emote1", "wait 0.5");
        GameObject bubble = Find("PlayerEmote");
        Assert.Equal(Mine.transform, bubble.GetComponent<UIFollowTarget>().target);
        Assert.Contains("PlayerEmote(Clone)/label: Good game", Screen);
        // A second emote at once is held back by the cooldown; the bubble goes after 5.8 s.
        Do("click GUI/InGameHud/Emotes/Emote2", "wait 0.1");
        Assert.Equal(1, Find("GUI/PlayerEmoteController").transform.childCount);
        Do("wait 5.3");
        Assert.True(bubble == null);
    }

    [Fact]
    public void APowerUpTouchedByThePlayersShipIsPickedUp()
    {
        Practice();
        foreach (GameShipController s in new[] { Mine, Enemy }) s.shipData.hp = s.shipData.max_hp = 100000; // no death starts a new round
        var active = GamePowerUpController.instance.activePowerUps;
        for (int i = 0; i < 20 && active.Count == 0; i++) Do("wait 1");
        GamePowerUp pu = active.Values.First();
        Vector3 at = pu.transform.position;
        Enemy.GetComponent<AIMovement>().enabled = false; // the trainer, parked 8 away on each axis, can't take it first
        Enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Enemy.transform.position = new Vector3(at.x > 0 ? -8 : 8, at.y > 0 ? -8 : 8);
        Assert.Equal("powerUpsParent", pu.transform.parent.name);
        float angle = pu.transform.eulerAngles.z;
        Do("wait 0.1");
        Assert.NotEqual(angle, pu.transform.eulerAngles.z); // it spins
        ShipData d = Mine.shipData;
        float hp = d.hp = d.max_hp / 2f, energy = d.energy = d.max_energy / 2f, acc = d.acceleration_speed;
        Mine.transform.position = at;
        Do("wait 0.1");
        Assert.DoesNotContain(pu, active.Values);
        Assert.False(pu.triggerCollider.enabled);
        Assert.Equal(Mine.transform, pu.moveToTarget);
        // A fifth of the ship's HP or energy, or a speed bonus (the AI may land a shot meanwhile).
        switch (pu.type)
        {
            case GamePowerUp.Type.HealPlayer: Assert.InRange(d.hp, hp + 0.05f * d.max_hp, hp + 0.21f * d.max_hp); break;
            case GamePowerUp.Type.DamagePlayer: Assert.InRange(d.hp, 0, hp - 0.19f * d.max_hp); break;
            case GamePowerUp.Type.EnergyPlayer: Assert.InRange(d.energy, energy + 0.19f * d.max_energy, energy + 0.22f * d.max_energy); break;
            default: Assert.Equal(acc * 1.5f, d.acceleration_speed); break;
        }
        Do("wait 0.5");
        Assert.True(pu == null);
    }

    // Two bonuses a second apart: once both are over, the ship's speeds and regen are its own again.
    [Fact]
    public void TwoBonusesInARowWearOff()
    {
        Practice(clear: true);
        foreach (GameShipController s in new[] { Mine, Enemy }) s.shipData.hp = s.shipData.max_hp = 100000;
        ShipData d = Mine.shipData;
        float[] own = { d.acceleration_speed, d.max_speed, d.energyRegen, d.hpRegen };
        Do("call PlayerShip1 PowerUpBonus", "wait 1", "call PlayerShip1 PowerUpBonus", "wait 5.5");
        Assert.Equal(own, new[] { d.acceleration_speed, d.max_speed, d.energyRegen, d.hpRegen });
    }

    // A ship of speed 10 flown into a wall touches it, gets the wall's mode (freeze: a heavy ship for 3 s)
    // and is held inside, pressed on as it is, also when an asteroid moves onto it from inside.
    [Fact]
    public void Border_AShipFlownIntoAWallGetsItsModeAndIsHeld()
    {
        Practice(2, clear: true);
        Assert.Equal(10, Mine.shipData.max_speed);
        BorderController.instance.CancelInvoke(); // the mode stays freeze (a bounce shakes the walls)
        Collider2D wall = Find("BorderController/border/left").GetComponent<Collider2D>();
        Do("call BorderController ChangeBorderStateRPC 2", "stick -1 0", "wait 2.5");
        Assert.Equal(200, Mine.GetComponent<Rigidbody2D>().mass);
        Assert.True(Mine.polyCollider.bounds.min.x > wall.bounds.max.x - 0.05f); // touching, not through
        AsteroidController.instance.SpawnAsteroid(0, Mine.transform.position + Vector3.right);
        Do("wait 0.1");
        Assert.True(Mine.polyCollider.bounds.min.x > wall.bounds.max.x - 0.05f);
    }

    [Fact]
    public void AShotAtAnAsteroidCracksIt()
    {
        Practice(2, clear: true);
        Assert.Equal("Big Blue", Mine.shipData.name);
        Enemy.shipData.energy = Enemy.shipData.energyRegen = 0; // the trainer holds its fire
        AsteroidController.instance.SpawnAsteroid(0, new Vector3(0, 10));
        Asteroid a = AsteroidController.instance.asteroids[0];
        Assert.Equal(0, a.crackLevel);
        Assert.True(a.cracks[0].enabled);
        // The player's ship, inside the border and turned towards the asteroid, fires: its model is
        // 3.5 times the prefab, so the gun's pivot is 4.5 ahead, at the asteroid's rim.
        Vector3 to = a.transform.position.normalized;
        Mine.transform.position = a.transform.position - to * 5.5f;
        Mine.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg - 90);
        Do("click GUI/InGameHud/shootButtons/shootButtonSmall", "wait 0.5");
        Assert.Equal(1, a.crackLevel);
        Assert.Equal(a.cracks.Select((c, i) => i == a.crackLevel), a.cracks.Select(c => c.enabled));
    }

    [Fact]
    public void TheBorderShrinksAndChangesItsMode()
    {
        // Neither ship dies (shots, the border's fire) and no power-up (a fifth of the HP) spawns: the round runs its whole time.
        Practice(5, clear: true);
        foreach (GameShipController s in new[] { Mine, Enemy }) s.shipData.hp = s.shipData.max_hp = 100000;
        BorderController b = BorderController.instance;
        MatchSettings m = GameController.instance.photonConnectionController.matchSettings;
        Assert.True(b.borderGameObject.activeSelf);
        Assert.True(b.borderGameObject.GetComponent<Rigidbody2D>().isKinematic);
        Assert.NotNull(b.borderLine);
        for (int i = 0; i < 3; i++)
        {
            BorderController.BorderMode mode = b.borderMode;
            Assert.NotEqual(BorderController.BorderMode.None, mode);
            Color c = mode == BorderController.BorderMode.Bounce ? b.bounceColor : mode == BorderController.BorderMode.Freeze ? b.freezeColor : b.burnColor;
            Assert.Equal(c, b.borderGameObject.GetComponent<SpriteRenderer>().color);
            Assert.Equal(mode == BorderController.BorderMode.Freeze, b.iceWall.activeSelf);
            Assert.Equal(mode == BorderController.BorderMode.Burn, b.fireWall.activeSelf);
            Do("wait 10");
            Assert.NotEqual(mode, b.borderMode);
            Assert.Equal(1 - m.timer * 0.01f, b.transform.localScale.x, 0.001f); // 1 % smaller for each second of the round
        }
        Do("wait 25");
        Assert.Equal(0.5f, b.transform.localScale.x); // down to half
    }

    [Fact]
    public void SpawnShieldsBreakAsteroidsAtTheSpawnPointsDuringTheCountdown()
    {
        PlayAsGuest();
        Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 2");
        GameController g = GameController.instance;
        Assert.True(g.spawnShield1.activeSelf && g.spawnShield2.activeSelf);
        AsteroidController ac = AsteroidController.instance;
        ac.SpawnAsteroid(0, g.spawnPoint1.position);
        ac.SpawnAsteroid(1, g.spawnPoint2.position + Vector3.up);
        Do("wait 0.1");
        Assert.True(ac.asteroids[0] == null && ac.asteroids[1] == null);
        Assert.True(Find("explosion_big_0").activeInHierarchy);
        // Once the round is on, the shields are down.
        Do("wait 8");
        Assert.False(g.spawnShield1.activeSelf || g.spawnShield2.activeSelf);
        ac.SpawnAsteroid(0, g.spawnPoint1.position + Vector3.down * 3);
        Do("wait 0.1");
        Assert.True(ac.asteroids[0] != null);
    }

    [Fact]
    public void TheAIOpponentFliesAndShootsThePlayer()
    {
        Practice(clear: true);
        foreach (GameShipController s in new[] { Mine, Enemy }) s.shipData.hp = s.shipData.max_hp = 100000; // no death starts a new round
        Assert.True(Enemy.isAI && Enemy.ship != null && Enemy.GetComponent<AIMovement>().enabled);
        Vector3 from = Enemy.transform.position, up = Enemy.transform.up;
        float turned = 0, far = 0, flown = 0;
        for (int i = 0; i < 150; i++)
        {
            Do("wait 0.1");
            flown = Mathf.Max(flown, Vector3.Distance(from, Enemy.transform.position)); // (it circles the player: where it ends is by chance)
            turned = Mathf.Max(turned, Vector2.Angle(up, Enemy.transform.up));
            if (Enemy.polyCollider.enabled) // (a teleport turns it off for a moment)
                far = Mathf.Max(far, Mathf.Max(Mathf.Abs(Enemy.transform.position.x), Mathf.Abs(Enemy.transform.position.y)) / BorderController.instance.transform.localScale.x);
        }
        Assert.True(flown > 2);
        Assert.True(turned > 90); // it steers after the player
        Assert.True(far < 14.5f); // within the border's walls as they shrink
        // Held in its line, in reach of every trainer's small shot, the player is shot at within a second.
        bool shot = false;
        for (int i = 0; i < 50; i++)
        {
            Enemy.transform.position = Vector3.zero;
            Enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero; // (a wall's bounce can leave it hundreds of units a second)
            Mine.transform.position = Enemy.transform.up * 4;
            Do("wait 0.02");
            shot |= UnityEngine.Object.FindObjectsOfType<Projectile>().Any(p => p._owner == Enemy);
        }
        Assert.True(shot);
    }

    [Fact]
    public void TheCameraFollowsTheShipAndTheHudShowsTheMatch()
    {
        string name = Practice(clear: true); // no bonus power-up to give the trainer back its energy regen in the flight below
        Do("wait 5");
        Assert.Equal(name, Label("playerHuds/playerName"));
        Assert.Equal("Trainer", Label("playerHuds/opponentName"));
        Assert.Equal("Ping: " + PhotonNetwork.GetPing(), Label("pingLabel"));
        Assert.Equal("0", Label("scores/playerScore"));
        Assert.Equal("0", Label("scores/enemyScore"));
        float t = GameController.instance.photonConnectionController.matchSettings.timer;
        Assert.True(t > 5);
        Assert.Equal($"00:{(int)t:00}", Label("timerLabel"));
        Assert.Equal(Mathf.RoundToInt(Mine.shipData.hp) + "/" + Mine.shipData.max_hp, Label("playerHuds/playerHp/label"));
        Assert.Equal(Mine.shipData.hp / Mine.shipData.max_hp, GUIController.instance.playerHp.value, 0.01f);
        Assert.Equal(Enemy.shipData.energy / Enemy.shipData.max_energy, GUIController.instance.enemyHenergy.value, 0.01f);
        CameraController cam = CameraController.instance;
        Assert.Equal(Mine.transform.position, cam.transform.position);
        // The zoom eases towards the ships' distance (kept within 3..18), frame by frame.
        Assert.Equal(new[] { Mine.transform, Enemy.transform }, new[] { cam.myShip, cam.enemyShip });
        for (int i = 0; i < 50; i++)
        {
            float size = cam.mainCamera.orthographicSize;
            Do("wait 0.02");
            Assert.Equal(Mathf.Lerp(size, Mathf.Clamp(cam.distance, 3, 18), 0.02f), cam.mainCamera.orthographicSize, 0.001f);
        }
        // A hit shakes the camera while the ship flies; within a second after the shake it is back on the ship.
        // Nothing else hits it: no asteroid or power-up (cleared at the start; a damage one is a hit), the trainer stays still and holds its fire,
        // its shots are gone, and the ship flies from its spawn point, clear of the right wall.
        Enemy.GetComponent<AIMovement>().enabled = false;
        Enemy.shipData.energy = Enemy.shipData.energyRegen = 0;
        foreach (Projectile p in UnityEngine.Object.FindObjectsOfType<Projectile>()) UnityEngine.Object.Destroy(p.gameObject);
        Mine.transform.position = GameController.instance.spawnPoint1.position;
        Do("wait 1", "stick 1 0", "call PlayerShip1 GetHit 1.0", "wait 0.5", "stick 0 0", "wait 1");
        Assert.True(Vector2.Distance(cam.mainCamera.transform.position, Mine.transform.position) < 0.05f);
    }

    [Fact]
    public void TheFirstPracticeMatchIsReportedToAnalytics()
    {
        string name = PlayAsGuest();
        string log = Log(() => Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 1"));
        Assert.Contains("Analytics event FirstTimePlay_Vs_RankedBot {username: " + name + "}", log);
        Assert.Contains("Facebook event FirstTimePlay_Vs_RankedBot", log);
        Assert.Equal(1, PlayerPrefs.GetInt("FT_PlayRbot"));
        // A later start's practice match is no first time.
        Start();
        Do("wait 3");
        log = Log(() => Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 1"));
        Assert.DoesNotContain("FirstTimePlay", log);
    }

    [Fact]
    public void TheEffectComponentsDoTheirWorkOverFrames()
    {
        PlayAsGuest();
        // The menu has faded the overlay out; a new one starts dark.
        GameObject overlay = Find("GUI/blackOverlay");
        Assert.Equal(0f, overlay.GetComponent<UI2DSprite>().alpha);
        Assert.Equal(1f, UnityEngine.Object.Instantiate(overlay).GetComponent<UI2DSprite>().alpha);
        Assert.Single(new[] { 0, 1, 2 }, i => Find("Background/bg" + i).activeSelf);
        Assert.Same(Find("GUI"), HUDRoot.go);
        GameObject chat = Find("ChatText");
        Assert.Same(Find("GUI/Chat/participant").transform, chat.GetComponent<UIFollowTarget>().target);
        Assert.Contains(Find("GUI/Chat/participant").GetComponent<ChatParticipant>(), ChatManager.instance.participants);
        Light light = Find("Background/light").GetComponent<Light>();
        Transform planet = Find("Background/planet").transform, orbit = Find("Background/orbit").transform;
        float intensity = light.intensity, angle = planet.eulerAngles.z;
        Quaternion orbitRot = orbit.rotation;
        Do("wait 0.5");
        Assert.NotEqual(intensity, light.intensity);
        Assert.InRange(light.intensity, 1.5f, 1.85f);
        Assert.Equal(angle + 2.5f, planet.eulerAngles.z, 0.1f);
        Assert.NotEqual(orbitRot, orbit.rotation);
        Assert.Equal(3000, Find("Background/fastStars").GetComponent<Renderer>().sharedMaterial.renderQueue);
        Assert.Contains(Find("Background").GetComponent<BackgroundStarsEffect>().stars, t => t.enabled && t.style == UITweener.Style.PingPong && t.to == 0.7f);
        // Fewer stars than ten are all shown, the last one too.
        var few = new GameObject("fewStars").AddComponent<BackgroundStarsEffect>();
        few.stars = Enumerable.Range(0, 5).Select(i => new GameObject("star" + i).AddComponent<TweenAlpha>()).ToArray();
        Do("wait 0.1");
        Assert.All(few.stars, t => Assert.Equal(UITweener.Style.PingPong, t.style));
        // A shooting star flies by within 10 s, rolled at random, drifts on after its flight and its particles stop after 2.5 s.
        ShootingStarEffect star = null;
        for (int i = 0; i < 500 && star == null; i++) { Do("wait 0.02"); star = UnityEngine.Object.FindObjectOfType<ShootingStarEffect>(); }
        Assert.NotEqual(0f, star.transform.localEulerAngles.z);
        Vector3 at = star.transform.position;
        Do("wait 1.2");
        Assert.NotEqual(at, at = star.transform.position);
        Do("wait 0.5");
        Assert.NotEqual(at, star.transform.position);
        Do("wait 1");
        Assert.False(star.GetComponent<ParticleSystem>().isPlaying);
        Assert.False(star.GetComponent<CFX_Demo_Translate>().enabled);
        Do("wait 2.4");
        Assert.True(star == null);
        // A buy button's grey twin is off while the button takes taps, and on while it doesn't.
        Do("call GUI/MainMenu OnClickShop");
        GameObject twin = Find("Shop/Credits0/BuyButton/disabled sound");
        Assert.False(twin.GetComponent<BoxCollider>().enabled || twin.GetComponent<UIWidget>().enabled);
        twin.transform.parent.GetComponent<BoxCollider>().enabled = false;
        Do("wait 0.02");
        Assert.True(twin.GetComponent<BoxCollider>().enabled && twin.GetComponent<UIWidget>().enabled);
        // Credits bought for crystals fly to the header: each coin bounces at double speed, then chimes.
        Do("call Shop/Credits1 OnClickBuy", "wait 0.5");
        string log = Log(() => Do("call Shop/CardBuyShopItem OnClickBuy", "wait 0.5"));
        ResourceEffect coin = Find("Resources/credit(Clone)").GetComponent<ResourceEffect>();
        Assert.Contains(coin.bounceAnimation.clip, coin.clips);
        Assert.Equal(2f, coin.bounceAnimation[coin.bounceAnimation.clip.name].speed);
        log += Log(() => Do("wait 3"));
        Assert.Equal(1 + 25, log.Split("\"Glitched Coin to Bank 1\"").Length - 1); // the purchase's chime and its 25 coins'
        // The scene's test switches: a HUD text, a fracture and a collider copy.
        Find("GUI/playerHudText").GetComponent<testhudtext>().runtest = true;
        Find("Background/rock").GetComponent<tempPolyCopy>().doit = true;
        Vector2[] shape = { new Vector2(0, 2), new Vector2(-1, -1), new Vector2(1, -1) }; // unlike a new collider's square
        Find("Background/rock/shape").GetComponent<PolygonCollider2D>().points = shape;
        Do("wait 0.1");
        Assert.Contains("playerHudText > -30", Screen);
        Assert.Equal(shape, Find("Background/rock").GetComponent<PolygonCollider2D>().points);
        Find("Background/rock").GetComponent<testfracture>().runtest = true;
        Do("wait 0.1");
        Assert.False(Find("Background/rock").activeSelf);
    }
}
