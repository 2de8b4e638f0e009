using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    [Fact]
    public void SignInOpensTheHubWithTheProfileStored()
    {
        StartGame();
        string sHub = SignIn();
        Assert.Contains("NameText  \"Player One\"", sHub);
        Assert.Equal("P1001", Database.Instance.GetString(Database.Key.PLAYER_ID));
        Assert.Equal(Constant.TRUE, Database.Instance.GetString(Database.Key.IS_LOGGEDIN));
        Assert.Equal(Configuration.Instance.GetDummyImageUrl(), Database.Instance.GetString(Database.Key.IMAGE));
    }
}
