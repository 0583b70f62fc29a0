/*
 * Checks purchases, upgrades, the dock, the score board and the tutorial by calling UI handlers
 * and clicking objects by path, then comparing on-screen labels with the server's record of the
 * user. Most tests start as a fresh guest, and their arithmetic assumes 500 credits and 100
 * crystals at the start. SetBalances edits that record and reloads it, so refusals can be tested
 * at exact limits. The crystal purchase test signs in through environment variables and clears
 * them afterwards. The tutorial test runs its steps in order while checking Time.timeScale and the
 * ShowTutorial key.
 */
using System;
using UnityEngine;
using Xunit;

// The menu's shop, upgrades, dock, high scores and tutorial.
public class ShopTests : GameTest
{
    /// <summary>
    /// Path prefix shared by every shop tile and buy window used below.
    /// </summary>
    const string Shop = "GUI/MainMenu/Shop/";

    /// <summary>
    /// Starts as a new guest and switches to the shop tab, returning the guest's name for looking
    /// up the server record.
    /// </summary>
    string OpenShop()
    {
        string name = PlayAsGuest();
        Do("call GUI/MainMenu OnClickShop", "wait 0.5");
        return name;
    }

    // Balances changed on the server, read again as the game does (GetUserData).
    void SetBalances(string name, int credits, int crystals)
    {
        User(name).Credits = credits;
        User(name).Crystals = crystals;
        Do("call ServerController GetUserData true", "wait 0.5");
    }

    /// <summary>
    /// Counts as active only if the object and all its parents are enabled, so a hidden window
    /// reads false even when its own flag is set.
    /// </summary>
    static bool Active(string path) => Find(path).activeInHierarchy;

    [Fact]
    public void BuysACardForCredits()
    {
        string name = OpenShop();
        // The first card tile's id and price are read from the scene, since the card on offer can
        // differ from run to run.
        int card = Find(Shop + "Card0").GetComponent<GameShopItemCard>().card_id;
        // A card the guest does not own yet comes back null, which is counted as zero.
        int owned = User(name).Card(card)?.Amount ?? 0;
        int price = int.Parse(Label(Shop + "Card0/BuyButton/price"));
        Do("call " + Shop + "Card0 OnClickBuy", "wait 0.5");
        // The buy window must repeat the tile's price before the purchase.
        Assert.Equal(price.ToString(), Label(Shop + "CardBuyShips/Buy1/cost"));
        Do("call " + Shop + "CardBuyShips OnClickBuy1", "wait 1");
        Assert.Equal(owned + 1, User(name).Card(card).Amount);
        // The guest starts with 500 credits, so a card priced 120, for example, leaves 380.
        Assert.Equal(500 - price, User(name).Credits);
        Assert.Equal((500 - price).ToString(), Label("Header/credits"));
        // The integer sum is taken before the text is joined, so owning 0 gives "1 / ".
        Assert.StartsWith(owned + 1 + " / ", Label(Shop + "CardBuyShips/card/lvl/points"));
    }

    [Fact]
    public void BuysACrateForCrystalsAndItOpens()
    {
        string name = OpenShop();
        Do("call " + Shop + "Crate0 OnClickBuy", "wait 0.5");
        Assert.Equal("Small Supply Crate", Label(Shop + "CardBuyCrate/type"));
        Assert.Equal("30", Label(Shop + "CardBuyCrate/Button/cost"));
        Do("call " + Shop + "CardBuyCrate OnClickBuy", "wait 1");
        // The small crate costs 30 of the 100 starting crystals, which leaves 70.
        Assert.Equal(70, User(name).Crystals);
        Assert.Equal("70", Label("Header/crystals"));
        // After buying, the buy window closes and an OpenCargo instance appears to reveal the
        // crate.
        Assert.False(Active(Shop + "CardBuyCrate"));
        Assert.True(Find("OpenCargo(Clone)").activeInHierarchy);
    }

    [Fact]
    public void BuysCreditsForCrystals()
    {
        string name = OpenShop();
        Do("call " + Shop + "Credits1 OnClickBuy", "wait 0.5");
        Assert.Equal("500 CREDITS", Label(Shop + "CardBuyShopItem/name"));
        Assert.Equal("45", Label(Shop + "CardBuyShopItem/Button/cost"));
        // The six-second wait gives the new balances time to reach the header.
        Do("call " + Shop + "CardBuyShopItem OnClickBuy", "wait 6");
        // 500 credits are added to the starting 500, and 45 crystals come off 100, leaving 55.
        Assert.Equal(1000, User(name).Credits);
        Assert.Equal(55, User(name).Crystals);
        Assert.Equal("1000", Label("Header/credits"));
        Assert.Equal("55", Label("Header/crystals"));
    }

    [Fact]
    public void BuysCrystalsAfterSigningInUnpaidThenPaid()
    {
        // A random eight-character suffix gives each run a fresh account name and id.
        string id = Guid.NewGuid().ToString("N").Substring(0, 8);
        // These variables make the sign-in produce this name and id; the finally block clears them
        // so they do not outlive this test.
        Environment.SetEnvironmentVariable("GAME_SERVICES_NAME", "Buyer" + id);
        Environment.SetEnvironmentVariable("GAME_SERVICES_ID", "gs-" + id);
        try
        {
            OpenShop();
            // Before signing in, the crystal tile shows no price.
            Assert.Equal("", Label(Shop + "Crystals0/BuyButton/price"));
            Do("call " + Shop + "Crystals0 OnClickBuy", "wait 0.5");
            Assert.Contains("To buy crystals, you need to log in", Label("ConfirmationWindow/InfoLabel"));
            // The first confirm answers the login prompt, and the second one starts the sign-in.
            Do("call ConfirmationWindow OnConfirm", "wait 0.5");
            Assert.Contains("use google services", Label("ConfirmationWindow/InfoLabel"));
            // After four seconds for sign-in the shop is opened again, so it shows the signed-in
            // name and the store price.
            Do("call ConfirmationWindow OnConfirm", "wait 4", "call GUI/MainMenu OnClickShop", "wait 0.5");
            string name = "Buyer" + id;
            Assert.Equal(name, Label("Header/username"));
            Assert.Equal("$0.99", Label(Shop + "Crystals0/BuyButton/price"));

            // The store answers unpaid: no crystals, the loading indicator goes away.
            Do("call " + Shop + "Crystals0 OnClickBuy", "wait 0.5", "call " + Shop + "CardBuyShopItem OnClickBuy", "wait 1");
            // An unpaid answer leaves the 100 starting crystals unchanged, and the loading
            // indicator must not stay up.
            Assert.Equal(100, User(name).Crystals);
            Assert.False(Active("GUI/loadingIndicator"));

            // From here the store answers paid, so the same purchase adds 100 crystals, making 200
            // once the effect has run.
            VoxelBusters.NativePlugins.BillingStandIn.AnswerPaid = true;
            Do("call " + Shop + "Crystals0 OnClickBuy", "wait 0.5", "call " + Shop + "CardBuyShopItem OnClickBuy", "wait 0.2");
            Assert.Contains("Bought", Screen);
            Do("wait 6");
            Assert.Equal(200, User(name).Crystals);
            Assert.Equal("200", Label("Header/crystals"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVICES_NAME", null);
            Environment.SetEnvironmentVariable("GAME_SERVICES_ID", null);
        }
    }

    [Fact]
    public void BrowsesShipsAndTheirCardInfo()
    {
        PlayAsGuest();
        Do("call GUI/MainMenu OnClickUpgrade", "wait 0.5", "click Upgrade/Ships/Ship1", "wait 0.5");
        Assert.True(Active("Upgrade/Cards/Ship1"));
        Assert.False(Active("Upgrade/Cards/Ship0"));
        // Points read as owned over needed, here 1 of 2.
        Assert.Equal("1/2", Label("Upgrade/Cards/Ship1/2/points"));
        Do("click Upgrade/Cards/Ship1/2", "wait 0.5");
        Assert.Equal("Fatso Blue Small", Label("CardShipInfo/name"));
        Assert.Equal("200", Label("CardShipInfo/hp"));
        // The value in brackets is the HP gain shown for this card.
        Assert.Equal("[+20.00]", Label("CardShipInfo/hpAdd"));
        // The quotes keep the space in the button's name as part of one path.
        Do("click \"CardShipInfo/Close Button\"", "click Upgrade/Cards/Ship1/102", "wait 0.5");
        Assert.False(Active("Upgrade/CardShipInfo"));
        Assert.Equal("Homing Rocket", Label("CardAbilityInfo/name"));
        Assert.Equal("Fatso Blue Small Ability", Label("CardAbilityInfo/feature"));
        Assert.Equal("30", Label("CardAbilityInfo/grid/damageRow/damage"));
    }

    [Fact]
    public void UpgradesACard()
    {
        string name = PlayAsGuest();
        // Two copies of card 1 meet the count needed to upgrade, and GetUserData loads that before
        // the upgrade tab opens.
        User(name).Card(1).Amount = 2;
        Do("call ServerController GetUserData true", "wait 0.5", "call GUI/MainMenu OnClickUpgrade", "wait 0.5");
        Assert.Equal("UPGRADE", Label("Upgrade/Cards/Ship0/1/upgradeBack/label"));
        Do("click Upgrade/Cards/Ship0/1", "wait 0.5");
        int cost = int.Parse(Label("CardShipInfo/UpgradeButton/cost"));
        Do("call CardShipInfo OnClickUpgrade", "wait 2");
        Assert.Equal(2, User(name).Card(1).Level);
        // The upgrade costs the price shown on the button out of the 500 starting credits.
        Assert.Equal(500 - cost, User(name).Credits);
        Assert.Equal("LEVEL 2", Label("CardShipInfo/lvl/level"));
        Assert.Equal("LEVEL 2", Label("Upgrade/Cards/Ship0/1/level"));
    }

    [Fact]
    public void DockShowsTheChosenShip()
    {
        PlayAsGuest();
        Do("call GUI OnEnterDock", "wait 0.5");
        // Entering the dock hides the main menu.
        Assert.False(Active("GUI/MainMenu"));
        Do("click Dock/Ships/Ship2", "wait 0.5");
        Assert.Equal("Big Blue", Label("GUI/Dock/shipName"));
        Assert.StartsWith("Long Shots", Label("GUI/Dock/shipDescription"));
        Do("click Dock/Ships/Ship1", "wait 0.5");
        Assert.Equal("Fatso Blue Small", Label("GUI/Dock/shipName"));
    }

    [Fact]
    public void HighScoresListThePlayer()
    {
        string name = PlayAsGuest();
        Do("click \"HighScores Button\"", "wait 1");
        Assert.Equal(name, Label("ScoreBoard/Player/username"));
        // A new player's rank reads 1000.
        Assert.Equal("1000", Label("ScoreBoard/Player/rank"));
        Assert.StartsWith("#", Label("ScoreBoard/Player/position"));
        // The list starts at position #1 with a non-empty name in the first row.
        Assert.Equal("#1", Label("ScoreBoard/Items/Item0/position"));
        Assert.NotEqual("", Label("ScoreBoard/Items/Item0/username"));
        Do("call GUI/ScoreBoard Back", "wait 0.5");
        Assert.False(Active("GUI/ScoreBoard"));
    }

    [Fact]
    public void TutorialStepsRunToTheEnd()
    {
        const string T = "GUI/Tutorial/";
        // Going in as a new guest starts the tutorial at its first main menu step.
        Do("call ServerController OnPlayAsGuest", "wait 3");
        Assert.True(Active(T + "background"));
        Assert.True(Active(T + "mainMenuStep1"));
        Do("call GUI/Tutorial MainMenuStep1GotIt", "wait 0.1");
        Assert.False(Active(T + "mainMenuStep1"));
        Assert.True(Active(T + "mainMenuStep2"));
        Do("call GUI/Tutorial MainMenuStep2GotIt", "wait 0.1");
        Assert.True(Active(T + "ingameStep1"));
        // The in-game steps pause the game by setting the time scale to 0, and finishing step two
        // sets it back to 1.
        Assert.Equal(0, Time.timeScale);
        Do("call GUI/Tutorial InGameStep1GotIt", "wait 0.1");
        Assert.True(Active(T + "ingameStep2"));
        Do("call GUI/Tutorial InGameStep2GotIt", "wait 0.1");
        Assert.False(Active(T + "background"));
        Assert.Equal(1, Time.timeScale);
        // ShowTutorial stays at 1 after step two because step three is still to come.
        Assert.Equal(1, PlayerPrefs.GetInt("ShowTutorial"));
        // The match start shows step three; its "got it" ends the tutorial for good.
        Do("call GameController EnterPracticeMenu", "call GameController StartPracticeVsAI", "wait 8");
        Assert.True(Active(T + "ingameStep3"));
        Assert.Equal(0, Time.timeScale);
        Do("call GUI/Tutorial InGameStep3GotIt", "wait 0.1");
        Assert.False(Active(T + "ingameStep3"));
        // Only step three's "got it" sets ShowTutorial to 0.
        Assert.Equal(0, PlayerPrefs.GetInt("ShowTutorial"));
    }

    // A tile the player can't pay for shows why and opens no buy window; an exact balance is enough.
    [Fact]
    public void ShopRefusesPurchasesBeyondTheBalance()
    {
        string name = OpenShop();
        // With the balance one credit below the first card's price, that tile must be refused.
        int credits = Find(Shop + "Card0").GetComponent<GameShopItemCard>().price - 1; // a credit short of the day's card
        // Each refused tile costs more than the balance: the card needs one more credit, and the
        // second crate and credit pack need more than 30 crystals.
        SetBalances(name, credits, 30);
        foreach (var (tile, window, msg) in new[] { ("Card0", "CardBuyShips", "Not enough credits."), ("Crate1", "CardBuyCrate", "Not enough crystals."), ("Credits2", "CardBuyShopItem", "Not enough crystals.") })
        {
            Do("call " + Shop + tile + " OnClickBuy", "wait 0.1");
            Assert.Contains("hudText > " + msg, Screen);
            // Passing the tile name as the message shows which tile failed if its window opened.
            Assert.False(Active(Shop + window), tile);
            Do("wait 1");
        }
        // The first crate costs exactly 30 crystals, and an equal balance is enough to open its
        // buy window.
        Do("call " + Shop + "Crate0 OnClickBuy", "wait 0.1");
        Assert.True(Active(Shop + "CardBuyCrate"));
        // Opening buy windows or being refused leaves both balances on the server unchanged.
        Assert.Equal(credits, User(name).Credits);
        Assert.Equal(30, User(name).Crystals);
    }

    // Upgrading needs both the cards and the credits; the message names what is missing.
    [Fact]
    public void UpgradeNeedsEnoughCardsAndCredits()
    {
        string name = PlayAsGuest();
        // A new guest lacks the cards for card 1's upgrade, so the cards message comes first.
        Do("call GUI/MainMenu OnClickUpgrade", "wait 0.5", "click Upgrade/Cards/Ship0/1", "wait 0.5", "call CardShipInfo OnClickUpgrade", "wait 0.1");
        Assert.Contains("hudText > Not enough cards to upgrade.", Screen);
        User(name).Card(1).Amount = 2;
        // Two cards are now owned, but 10 credits fall short of the cost, so the credits message
        // shows next.
        SetBalances(name, 10, 100);
        // The one-second wait lets the first message pass. Leaving to Battle and back to Upgrade
        // reopens the card once the new amounts are loaded.
        Do("wait 1", "call GUI/MainMenu OnClickBattle", "call GUI/MainMenu OnClickUpgrade", "wait 0.5", "click Upgrade/Cards/Ship0/1", "wait 0.5");
        Do("call CardShipInfo OnClickUpgrade", "wait 0.1");
        Assert.Contains("hudText > Not enough credits to upgrade.", Screen);
        Do("wait 1");
        // The refused upgrade leaves the level at 1 and the 10 credits untouched.
        Assert.Equal(1, User(name).Card(1).Level);
        Assert.Equal(10, User(name).Credits);
        Assert.Equal("LEVEL 1", Label("CardShipInfo/lvl/level"));
    }
}
