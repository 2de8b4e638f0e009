/*
 * Signs in as the seeded player one and drives the hub: the profile line-up, page switches and
 * Escape, the avatar picker, notifications, ranking, coin shop, Facebook buttons, update panel and
 * offline checks. Tests change server data or stub flags, then assert on the screen dump, on
 * Database values or on UiController state.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HubTests : GameTest
{
    [Fact]
    public void TheHubShowsTheProfileWithoutABadgeOrUpdateWhenAllIsReadAndCurrent()
    {
        StartGame();
        // Marking all of player one's notifications read before sign-in keeps UnreadBadge off the
        // hub.
        UserOf("player.one@mail.example").Notifications.ForEach(n => n.Read = true);
        // A device whose locale writes 0,4 reads the server's 0.4 the same.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        string sHub = SignIn();
        // The culture is put back right after SignIn, so only the frames run during sign-in see
        // the German one.
        CultureInfo.CurrentCulture = culture;
        foreach (string sLine in new[] { "NameText  \"Player One\"", "CoinText  \"1000\"", "LevelText  \"LEVEL 3\"", "XPFill  fill 0.4", "FacebookButton" })
        {
            Assert.Contains(sLine, sHub);
        }
        // One or more spaces between picture and the size means no avatar name is shown, unlike
        // the avatar3 case further down.
        Assert.Matches("UserImage  picture +64x64", sHub);
        // The update panel stays away while the server keeps its default version (compare
        // --version 2.0 below), and the invite button needs a Facebook sign-in.
        foreach (string sHidden in new[] { "UnreadBadge", "VersionPanel", "InviteButton" })
        {
            Assert.DoesNotContain(sHidden, sHub);
        }
    }

    [Fact]
    public void EveryHubPageOpensAndComesBackByItsCloseAndByEscape()
    {
        StartGame();
        SignIn();
        foreach ((string sOpen, string sPage) in new[] { ("RedeemOnClick", "RedeemPanel"), ("RankingOnClick", "RankingPanel"), ("SendGiftOnClick", "SendGiftPanel"), ("AddCoinOnClick", "AddCoinPanel") })
        {
            // Each page is opened twice, once left by its own close click and once by Escape, and
            // both ways must land back on the hub with no trace of the page.
            foreach (string sBack in new[] { "click " + sPage + " CloseOnclick", "key Escape" })
            {
                Do("click GameSelectionPanel " + sOpen);
                Assert.Contains("Title  \"" + sPage + "\"", Settle());
                Do(sBack);
                string sScreen = Settle();
                Assert.Contains("Title  \"GameSelectionPanel\"", sScreen);
                Assert.DoesNotContain(sPage, sScreen);
            }
        }
        Do("click GameSelectionPanel SettingOnclick");
        Assert.Contains("Title  \"SettingPanel\"", Settle());
    }

    [Fact]
    public void BackKeyClosesAnAlertFirstThenTogglesTheQuitPromptAndYesQuits()
    {
        StartGame();
        SignIn();
        // Escape with the alert up closes only the alert: neither popup is left behind.
        Do("click GameSelectionPanel FacebookLoginButtonClick", "key Escape");
        string sScreen = Show();
        Assert.DoesNotContain("AlertPopup", sScreen);
        Assert.DoesNotContain("QuitPopup", sScreen);
        Do("key Escape");
        Assert.Contains("QuitText", Show());
        Do("key Escape");
        Assert.DoesNotContain("QuitPopup", Show());
        Do("click GameSelectionPanel ExitButtonClick");
        Assert.Contains("QuitText", Show());
        // QuitNo hides the prompt and must leave bQuit unset; the stub's Application.Quit is what
        // sets that flag.
        Do("click PopupCanvas QuitNo");
        Assert.DoesNotContain("QuitPopup", Show());
        Assert.False(EngineHost.bQuit);
        Do("click GameSelectionPanel ExitButtonClick", "click PopupCanvas QuitYes");
        Assert.True(EngineHost.bQuit);
    }

    [Fact]
    public void AChosenAvatarIsStoredShownAndAloneMarked()
    {
        StartGame();
        SignIn();
        // Two avatars are clicked in turn, so only the last one, avatar3, should be stored, shown
        // and marked; Escape then closes the picker without raising the quit prompt.
        Do("click GameSelectionPanel ChangeImageButtonClick", "click Avatar2 ButtonClick", "click Avatar3 ButtonClick", "key Escape");
        string sScreen = Show();
        Assert.Contains("UserImage  picture avatar3 64x64", sScreen);
        Assert.Matches("Avatar3\\s+AvatarImage[^\\n]*\\s+Selected", sScreen);
        Assert.Single(Regex.Matches(sScreen, "Selected"));
        Assert.DoesNotContain("QuitPopup", sScreen);
        Assert.Equal("3", Database.Instance.GetString(Database.Key.AVATAR_ID));
        Assert.Equal("avatar", Database.Instance.GetString(Database.Key.AVATAR_TYPE));
    }

    [Fact]
    public void NotificationsListOneRowEachHideTheBadgeAndCloseAfterTheirClip()
    {
        StartGame();
        // Together with the welcome note already held for player one, this makes the unread count
        // 2.
        server.Store.Notify(UserOf("player.one@mail.example"), "Second note");
        Assert.Contains("UnreadCount  \"2\"", SignIn());
        for (int i = 0; i < 2; i++)
        {
            Do("click GameSelectionPanel NotificationPanelOpenButtonClick");
            string sScreen = WaitUntil(s => Regex.Matches(s, "NotificationRow").Count == 2 && s.Contains("Second note"));
            Assert.Contains("Details  \"Welcome back, Player One!\"", sScreen);
            Assert.DoesNotContain("UnreadBadge", sScreen);
            CloseAfterItsClip("click GameSelectionPanel NotificationPanelCloseButtonClick", "NotificationPanel");
        }
    }

    [Fact]
    public void TheRankingListsMeInGreenThenEveryoneByCoins()
    {
        StartGame();
        UserOf("player.three@mail.example").WalletMoney = 2000;
        SignIn();
        Do("click GameSelectionPanel RankingOnClick");
        string sScreen = WaitUntil(s => Regex.Matches(s, "Picture  picture +64x64").Count == 5);
        // Each row is reduced to its background line, rank, name and coins, so colour and order
        // are checked in one string.
        string sRows = string.Join("|", Regex.Matches(sScreen, "(Background[^\\n]*)\\s+Rank  \"(\\w+)\"\\s+Name  \"([^\"]+)\"\\s+Coin  \"(\\d+)\"").Select(m => m.Groups[1].Value.Trim() + " " + m.Groups[2] + " " + m.Groups[3] + " " + m.Groups[4]));
        // Player three's 2000 coins put them first; player one appears twice, in the green ME row
        // and at rank 2.
        Assert.Equal("Background  green ME Player One 1000|Background 1 Player Three 2000|Background 2 Player One 1000|Background 3 Player Two 500|Background 4 Player Four 200", sRows);
    }

    [Fact]
    public void TheAddCoinPageOpensTheShopAndClosesToTheHubOrTheTable()
    {
        StartGame("--wait", "30");
        SignIn();
        Do("click GameSelectionPanel AddCoinOnClick");
        Settle();
        Do("click AddCoinPanel VisitWebSite");
        Assert.Equal("http://coinshop.example/", EngineHost.sOpenedUrl);
        Do("click AddCoinPanel CloseOnclick");
        Assert.Contains("Title  \"GameSelectionPanel\"", Settle());
        OpenStakes();
        Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 0");
        WaitFor("WaitingText");
        // The shop is opened through UiController's coroutine while the table waits, and the game
        // panel must not show behind it.
        UiController.instance.StartCoroutine(UiController.instance.ActiveSpecificPage("AddCoinPanel"));
        Assert.DoesNotContain("GamePlayPanel", Settle());
        // The extra table argument closes back to the waiting table instead of to the hub.
        Do("click AddCoinPanel CloseOnclick table");
        string sScreen = Settle();
        Assert.Contains("WaitingText", sScreen);
        Assert.DoesNotContain("AddCoinPanel", sScreen);
    }

    [Fact]
    public void TheFacebookButtonsAreRefusedAndTheInviteShowsForAFacebookSignIn()
    {
        StartGame();
        SignIn();
        Do("click GameSelectionPanel FacebookLoginButtonClick");
        Alert("Facebook is not available");
        Assert.Equal(Constant.FALSE, Database.Instance.GetString(Database.Key.IS_FB_LOGGEDIN));
        Do("click PopupCanvas HideAlertPopUp");
        // The flag is set by hand, then the hub is left and re-entered through the redeem page so
        // that it redraws with the invite button.
        Database.Instance.PutString(Database.Key.IS_FB_LOGGEDIN, Constant.TRUE);
        Do("click GameSelectionPanel RedeemOnClick");
        Settle();
        Do("click RedeemPanel CloseOnclick");
        string sHub = Settle();
        Assert.Contains("InviteButton", sHub);
        Assert.DoesNotContain("FacebookButton", sHub);
        Do("click GameSelectionPanel InviteButtonClick");
        Alert("Facebook is not available");
    }

    [Fact]
    public void AnOtherServerVersionShowsTheUpdatePanelThatOpensTheStore()
    {
        StartGame("--version", "2.0");
        Assert.Contains("VersionText  \"A new version is available\"", SignIn());
        Do("click GameSelectionPanel UpdateButtonClick");
        Assert.StartsWith("https://play.google.com/store/apps/details?id=com.threedigit.gold", EngineHost.sOpenedUrl);
    }

    [Fact]
    public void APageSwitchShowsTheOverlayThenThePageAloneAndRemembersThePrevious()
    {
        StartGame();
        SignIn();
        Do("click GameSelectionPanel SettingOnclick");
        // This is read before any frame runs: the overlay is up while the old hub title still
        // shows.
        string sScreen = Show();
        Assert.Contains("LoadingPanel", sScreen);
        Assert.Contains("Title  \"GameSelectionPanel\"", sScreen);
        sScreen = Settle();
        Assert.DoesNotContain("LoadingPanel", sScreen);
        // After settling, the only Title line is the settings one, and the hub is kept as the
        // previous page.
        Assert.Equal("Title  \"SettingPanel\"", Regex.Match(sScreen, "Title  .*").Value);
        Assert.Single(Regex.Matches(sScreen, "Title  "));
        Assert.Equal("GameSelectionPanel", UiController.instance.sPreviousPage);
    }

    [Fact]
    public void AnOfflineDeviceIsToldToCheckTheConnectionInsteadOfOpeningSettingsOrPlay()
    {
        StartGame();
        SignIn();
        // The flag is cleared only after sign-in, so sign-in itself goes through; Dispose sets it
        // back to true for later tests.
        EngineHost.bReachable = false;
        foreach (string sClick in new[] { "SettingOnclick", "OnclickThreeDigitGold" })
        {
            // Hiding the alert first clears the one left by the previous pass, so each click must
            // raise its own alert.
            Do("click PopupCanvas HideAlertPopUp", "click GameSelectionPanel " + sClick);
            string sScreen = Alert("Please check your internet connection!");
            // The alert offers a retry, and the hub stays the current page instead of switching.
            Assert.Contains("RetryButton", Settle());
            Assert.Contains("Title  \"GameSelectionPanel\"", sScreen);
        }
    }
}
