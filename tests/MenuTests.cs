/*
 * Drives the main menu through scripted Do commands, then checks its labels, active objects,
 * PlayerPrefs keys and the server's record of the user after each step. The helpers put crates
 * straight into the user's server-side list and call GetUserData so the client reads them again,
 * so several tests edit server state first and refresh before asserting. The crate tests follow a
 * crate from its slot to the unlock window and then to the OpenEffect reveal. Other tests cover
 * the header, the tabs and the server grants. Timers are read as text and parsed to seconds, so
 * checks on time allow a few seconds of slack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The main menu: tabs, header, crate slots, opening/unlocking/gifting crates, the server grants.
public class MenuTests : GameTest
{
    static bool On(string path) => Find(path).activeInHierarchy;
    /// <summary>
    /// Looked up afresh on each use, so it turns null once the reveal object is destroyed; the
    /// loops and asserts below rely on that to tell when a crate opening has finished.
    /// </summary>
    static OpenEffect Reveal => UnityEngine.Object.FindObjectOfType<OpenEffect>();
    /// <summary>
    /// Parses an "hh:mm:ss" timer label and drops any fraction, so "05:59:57" gives 21597.
    /// </summary>
    static int Seconds(string timer) => (int)TimeSpan.Parse(timer).TotalSeconds;

    // A crate put in the player's slots on the server (as a ranked win does), shown after a refresh.
    GameServer.Crate AddCrate(string name, int type, double hours)
    {
        // Ids start at 900000 plus the current crate count, so a second crate added to the same
        // user gets the next number (900000, then 900001 when the list grew by one).
        var c = new GameServer.Crate { Id = 900000 + User(name).Crates.Count, Type = type, OpenTime = DateTime.UtcNow.AddHours(hours) };
        User(name).Crates.Add(c);
        return c;
    }

    /// <summary>
    /// Passing true to GetUserData and waiting a second lets the reply land before the test reads
    /// any labels.
    /// </summary>
    void Refresh() => Do("call ServerController GetUserData true", "wait 1");

    [Fact]
    public void MainMenuHeaderShowsTheAccountAndTabsSwitchScreens()
    {
        string name = PlayAsGuest();
        var u = User(name);
        Assert.Equal(u.Credits.ToString(), Label("Header/credits"));
        Assert.Equal(u.Crystals.ToString(), Label("Header/crystals"));
        Assert.Equal(u.Rank.ToString(), Label("Header/rank"));
        Assert.True(On("MainMenu/Battle"));
        var mm = MainMenuController.instance;
        // Each pair names the tab to click and the screen that should then be the only one
        // visible; ending on Battle leaves the menu where it began.
        foreach (var (tab, screen) in new[] { ("Shop", "Shop"), ("Upgrade", "Upgrade"), ("Battle", "Battle") })
        {
            Do("call MainMenu OnClick" + tab, "wait 1");
            foreach (string s in new[] { "Battle", "Shop", "Upgrade" })
            {
                // Exactly one of the three screens is active and only its tab carries the selected
                // sprite; the others show the unselected one.
                Assert.Equal(s == screen, On("MainMenu/" + s));
                Assert.Equal(s == screen ? mm.selectedSprite : mm.unselectedSprite, Find("Tabs/" + s).GetComponent<UI2DSprite>().sprite2D);
            }
            // The chosen screen is kept under the MainMenuScreenSelection key, so it must match
            // the last tab clicked.
            Assert.Equal(screen, PlayerPrefs.GetString("MainMenuScreenSelection"));
        }
        Assert.Contains("BATTLE", Screen);
    }

    [Fact]
    public void CrateSlotsShowDailyWinsAndCountingDownCrates()
    {
        string name = PlayAsGuest();
        Assert.Equal("OPEN", Label("DailyCrate/botStuff/button/label"));
        Assert.True(On("DailyCrate/glow"));
        Assert.Equal("0/5", Label("WinsCrate/winsAmount"));
        Assert.False(On("CrateSlot0/botStuff"));

        // A type 11 crate that opens now fills the wins slot, and a type 3 crate six hours out
        // takes the first ordinary slot.
        var wins = AddCrate(name, 11, 0);
        var rare = AddCrate(name, 3, 6);
        // The crates were added on the server only, so the game is started again to load them
        // before any slot is read.
        Start();
        Assert.Equal(name, Label("Header/username"));
        Assert.Equal("5/5", Label("WinsCrate/winsAmount"));
        Assert.Equal("OPEN", Label("WinsCrate/botStuff/button/label"));
        Assert.Equal("Rare Crate", Label("CrateSlot0/crateType"));
        Assert.Equal("UNLOCK", Label("CrateSlot0/botStuff/button/label"));
        Assert.False(On("CrateSlot0/glow"));
        // Only one ordinary crate was added, so the second slot stays blank.
        Assert.Equal("", Label("CrateSlot1/crateType"));
        Assert.Equal(rare.Id, PlayerPrefs.GetInt("CrateSlot0"));
        Assert.Equal(wins.Id, PlayerPrefs.GetInt("WinsCrate"));
        int left = Seconds(Label("CrateSlot0/botStuff/timer"));
        // Some time passes between adding the crate and reading its timer, so six hours minus one
        // to five seconds is accepted, for example 21597 seconds.
        Assert.InRange(left, 6 * 3600 - 5, 6 * 3600 - 1);
        Do("wait 40");
        // After 40 seconds the countdown should have dropped by 40, within one second, which shows
        // it runs on the client between refreshes.
        Assert.Equal(left - 40, Seconds(Label("CrateSlot0/botStuff/timer")), 1f);
        // A countdown in frame steps ends a little below zero; the unlock window then opens the crate.
        var daily = User(name).Crates.Single(c => c.Type == 10);
        daily.OpenTime = DateTime.UtcNow.AddSeconds(2);
        Refresh();
        Do("wait 2");
        // Moving the server's open time to now means the server also treats the crate as ready
        // once the client's two-second countdown has run out.
        daily.OpenTime = DateTime.UtcNow;
        MainMenuController.instance.OpenUnlockCargoWindow(MainMenuController.instance.dailyCrate);
        Do("call UnlockCargo OnClickButton", "wait 1");
        Assert.NotNull(Reveal);
    }

    [Fact]
    public void OpensTheDailyCrateShowingEachCardInTurn()
    {
        string name = PlayAsGuest();
        var u = User(name);
        var before = u.Cards.ToDictionary(c => c.CardId, c => c.Amount);
        int credits = u.Credits, crystals = u.Crystals;
        Do("click Battle/DailyCrate", "wait 3");
        // The intro plays untapped: the crate opens and the first card fades in.
        Assert.True(Reveal.crateOpen.gameObject.activeSelf);
        Assert.True(Reveal.cardWidget.alpha >= 1);
        var shown = new List<string> { Label("OpenCargo(Clone)/card/name") };
        // Taps at most 20 times so a stuck reveal cannot loop forever; the loop ends early when
        // the OpenEffect is gone.
        for (int i = 0; i < 20 && Reveal != null; i++)
        {
            Do("click OpenCargo", "wait 3");
            // A card name is added only when it differs from the last one shown, so a tap that
            // does not advance the reveal adds no duplicate.
            if (Reveal != null && Label("OpenCargo(Clone)/card/name") != shown.Last()) shown.Add(Label("OpenCargo(Clone)/card/name"));
        }
        Assert.Null(Reveal);

        // The expected rewards are every card whose amount grew, named from the server's card
        // data, plus "Credits" or "Crystals" when those balances rose; both lists are sorted so
        // the reveal order does not matter.
        var expected = u.Cards.Where(c => c.Amount > before.GetValueOrDefault(c.CardId))
            .Select(c => (string)Server.Data["cards"].AsArray().First(d => (int)d["id"] == c.CardId)["name"]).ToList();
        if (u.Credits > credits) expected.Add("Credits");
        if (u.Crystals > crystals) expected.Add("Crystals");
        Assert.Equal(expected.OrderBy(s => s), shown.OrderBy(s => s));
        Assert.Equal(u.Credits.ToString(), Label("Header/credits"));
        Assert.Equal(u.Crystals.ToString(), Label("Header/crystals"));
        var daily = u.Crates.Single(c => c.Type == 10);
        // Opening pushes this crate's next open time more than 23 hours ahead, which the timer
        // label below shows as 23:59 and some seconds.
        Assert.True(daily.OpenTime > DateTime.UtcNow.AddHours(23));
        Assert.Equal(daily.Id, PlayerPrefs.GetInt("DailyCrate"));
        Assert.False(On("DailyCrate/botStuff"));
        Assert.StartsWith("23:59:", Label("DailyCrate/timer"));
    }

    [Fact]
    public void UnlocksASlotCrateEarlyForCrystals()
    {
        string name = PlayAsGuest();
        var u = User(name);
        // GiftCrate puts a crate in the first slot; clicking that slot opens the unlock window for
        // it.
        Do("call MainMenu GiftCrate", "wait 2", "click CrateSlot0", "wait 1");
        Assert.True(On("MainMenu/UnlockCargo"));
        Assert.Equal("Common Crate", Label("UnlockCargo/cargoNameLabel"));
        Assert.Equal("UNLOCK NOW", Label("UnlockCargo/Button/openOrUnlockLabel"));
        // A fresh common crate with just under three hours left costs 30 crystals to unlock at
        // once.
        Assert.Equal("30", Label("UnlockCargo/Button/costLabel"));
        Do("call UnlockCargo OnClickButton", "wait 1");
        Assert.NotNull(Reveal);
        // Crate types below 10 are the ones held in slots, so none being left means the unlocked
        // crate was used up.
        Assert.DoesNotContain(u.Crates, c => c.Type < 10);
        // The player starts with 100 crystals and pays 30; up to two more are allowed on top, so
        // any value from 70 to 72 passes.
        Assert.InRange(u.Crystals, 100 - 30, 100 - 30 + 2);
        Assert.False(On("MainMenu/UnlockCargo"));
        Assert.Equal("", Label("CrateSlot0/crateType"));
    }

    [Fact]
    public void GiftCrateFillsTheFirstSlot()
    {
        string name = PlayAsGuest();
        Do("call MainMenu GiftCrate", "wait 2");
        var crate = User(name).Crates.Single(c => c.Type < 10);
        // A gifted crate is type 1, which the slot labels "Common Crate".
        Assert.Equal(1, crate.Type);
        Assert.Equal("Common Crate", Label("CrateSlot0/crateType"));
        Assert.Equal("UNLOCK", Label("CrateSlot0/botStuff/button/label"));
        // Read right after the gift, the three-hour timer has already ticked just below three
        // hours, so it starts with "02:59:".
        Assert.StartsWith("02:59:", Label("CrateSlot0/botStuff/timer"));
        Assert.Equal(crate.Id, PlayerPrefs.GetInt("CrateSlot0"));
        Assert.Equal("", Label("CrateSlot1/crateType"));
    }

    [Fact]
    public void ServerGrantsCrystalsWinsAndRank()
    {
        string name = PlayAsGuest();
        var u = User(name);
        Do("call ServerController GiveCrystals", "wait 0.5");
        Assert.Contains("Received 2 Crystals", Screen);
        // The crystals reach the header only after their effect has played, which the extra 1.5
        // seconds waits for; the balance goes from 100 to 102.
        Do("wait 1.5"); // the crystals' effect adds them to the header
        Assert.Equal(102, u.Crystals);
        Assert.Equal("102", Label("Header/crystals"));
        Assert.Equal(u.Credits.ToString(), Label("Header/credits"));

        Do("call ServerController IncreaseWins", "wait 1");
        Assert.Equal(1, u.ConsecutiveWins);
        Assert.Equal(1, PlayerPrefs.GetInt("Wins"));
        // Four more wins make five, which puts a type 11 crate on the server and fills the wins
        // slot to 5/5.
        for (int i = 0; i < 4; i++) Do("call ServerController IncreaseWins", "wait 1");
        Assert.Contains(u.Crates, c => c.Type == 11);
        Assert.Equal("5/5", Label("WinsCrate/winsAmount"));
        Assert.Equal("OPEN", Label("WinsCrate/botStuff/button/label"));

        // The rank is set on the server, and GetRank must copy it into the Rank key.
        u.Rank = 1234;
        Do("call ServerController GetRank null", "wait 1");
        Assert.Equal(1234, PlayerPrefs.GetInt("Rank"));
    }

    // The slot's price is the hours left (by the server's open time) times its type's hourly rate, rounded up;
    // the countdown runs in game time and the slot turns to OPEN at zero.
    [Theory]
    [InlineData(1, 2.5, "25")]
    [InlineData(2, 30 / 3600.0, "1")]
    public void CrateSlotCountdownAndUnlockPrice(int type, double hours, string price)
    {
        string name = PlayAsGuest();
        AddCrate(name, type, hours);
        Refresh();
        // Going by the rule above, type 1 with 2.5 hours costs 25 crystals. Type 2 with 30 seconds
        // costs 1, because any part of an hour is rounded up.
        Assert.Equal(price, Label("CrateSlot0/botStuff/button/price"));
        int left = Seconds(Label("CrateSlot0/botStuff/timer"));
        // Up to four seconds may pass between adding the crate and reading it; for the 30-second
        // crate that means 26 to 30.
        Assert.InRange(left, hours * 3600 - 4, hours * 3600);
        Do("click CrateSlot0", "wait 1");
        Assert.Equal(price, Label("UnlockCargo/Button/costLabel"));
        Do("call UnlockCargo Close", "wait 1");
        Do("wait 40");
        // The click, the close and the wait add up to 42 seconds. A long timer must have dropped
        // by that much, while one of 60 seconds or less has run out and shows the OPEN state.
        if (left > 60)
            Assert.Equal(left - 42, Seconds(Label("CrateSlot0/botStuff/timer")), 1f);
        else
        {
            Assert.Equal("OPEN", Label("CrateSlot0/botStuff/button/label"));
            Assert.Equal("00:00:00", Label("CrateSlot0/botStuff/timer"));
            Assert.Equal("0", Label("CrateSlot0/botStuff/button/price"));
            Assert.True(On("CrateSlot0/glow"));
        }
    }

    // Unlocking costs the shown price: one crystal short greys the button out and the server refuses it.
    [Fact]
    public void CrateUnlockNeedsEnoughCrystals()
    {
        string name = PlayAsGuest();
        var u = User(name);
        Do("call MainMenu GiftCrate", "wait 2");
        // The gifted crate costs 30, so 29 is one short; the refresh makes the client see the
        // lower balance.
        u.Crystals = 29;
        Refresh();
        Do("click CrateSlot0", "wait 1");
        Assert.Equal("30", Label("UnlockCargo/Button/costLabel"));
        // With the collider turned off the button cannot be tapped.
        Assert.False(Find("UnlockCargo/Button").GetComponent<BoxCollider>().enabled);
        // Calling the handler directly shows the server also refuses: no reveal, the crate stays
        // in its slot and the 29 crystals are untouched.
        Do("call UnlockCargo OnClickButton", "wait 1");
        Assert.Null(Reveal);
        Assert.Contains(u.Crates, c => c.Type < 10);
        Assert.Equal(29, u.Crystals);
        Assert.Equal("Common Crate", Label("CrateSlot0/crateType"));
        // With the crystals at hand later, the same window's button takes taps again.
        u.Crystals = 30;
        Refresh();
        // The window is closed and opened again from the slot so it reads the new balance of 30.
        Do("call UnlockCargo Close", "wait 1", "click CrateSlot0", "wait 1");
        Assert.True(Find("UnlockCargo/Button").GetComponent<BoxCollider>().enabled);
    }
}
