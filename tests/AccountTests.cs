using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
    [Fact]
    public void J1_FirstStartAsGuestRegistersAndShowsTheMainMenu()
    {
        Assert.Contains("PLAY AS GUEST", Screen);
        string name = PlayAsGuest();
        Assert.True(Server.Users.ContainsKey(name));
        Assert.Equal("500", Label("Header/credits"));
        Assert.Equal(name, PlayerPrefs.GetString("Username"));
    }
}
