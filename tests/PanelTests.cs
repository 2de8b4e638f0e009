/*
 * Checks the hub's side panels against the server records. Redeem and gift validate their fields
 * in order before moving coins, and a refused sign-in can be retried once the server URL is
 * restored. Closing the money popup shows the updated balance, and each listed request answered
 * session-expired falls back to the login screen.
 */
using GameServerStub;
using UnityEngine;
using Xunit;

public class PanelTests : GameTest
{
    [Fact]
    public void RedeemChecksTheAmountExplainsMissingFieldsAndDebitsTheWallet()
    {
        StartGame();
        SignIn();
        // The mobile number is cleared so the redeem check reports it before looking at the
        // amount.
        Database.Instance.PutString(Database.Key.MOBILE_NUMBER, "");
        Do("click GameSelectionPanel RedeemOnClick");
        Settle();
        Do("type RedeemAmount 300", "click RedeemPanel Redeem");
        Alert("Please enter mobile number");
        Database.Instance.PutString(Database.Key.MOBILE_NUMBER, "01700000001");
        // With the number now stored, one Escape still leaves the redeem panel up. A second Escape
        // leaves it, and the panel is reopened before the amount checks.
        Do("key Escape");
        Assert.Contains("Title  \"RedeemPanel\"", Settle());
        Do("key Escape");
        Settle();
        Do("click GameSelectionPanel RedeemOnClick");
        Settle();
        // Amounts are checked in this order: 0 is below the minimum of 1, an empty amount is
        // missing, and 5000 exceeds the 1000 held.
        Do("type RedeemAmount 0", "click RedeemPanel Redeem");
        Alert("You can redeem minimum 1 Coin");
        Do("type RedeemAmount ", "click RedeemPanel Redeem");
        Alert("Please enter amount");
        Do("type RedeemAmount 5000", "click RedeemPanel Redeem");
        Alert("Insufficient coins");
        // The line naming amount and provider appears only in console output, so the successful
        // request is captured. The wallet then drops to 1000 − 300 = 700.
        string sLog = ConsoleOutputOf(() =>
        {
            Do("type ProviderDropdown CashWallet", "type RedeemAmount 300", "click RedeemPanel Redeem");
            Alert("Redeem Request Sent Successfully");
        });
        Assert.Contains("300 coins to CashWallet", sLog);
        Assert.Contains("Title  \"GameSelectionPanel\"", WaitFor("CoinText  \"700\""));
        Assert.Equal(700, UserOf("player.one@mail.example").WalletMoney);
    }

    [Fact]
    public void AGiftIsCheckedThenMovesTheCoinsAndNotifiesTheReceiver()
    {
        StartGame();
        SignIn();
        Do("click GameSelectionPanel SendGiftOnClick");
        Settle();
        // Each row overwrites both fields, so each refusal is met on its own. The last row sends
        // 50, leaving 950 and giving player two 500 + 50 = 550 with an unread notice.
        foreach ((string sId, string sAmount, string sAlert) in new[] { ("P1001", "10", "Cant send gift to yourself"), ("P1002", "-5", "You can send minimum 1 Coin"),
            ("", "10", "Please enter player id"), ("P1002", "", "Please enter amount"), ("P9999", "10", "Player not found"), ("P1002", "50", "Sent Successfully") })
        {
            Do("type GiftPlayerId " + sId, "type GiftAmount " + sAmount, "click SendGiftPanel SendGift");
            Alert(sAlert);
        }
        Assert.Contains("Title  \"GameSelectionPanel\"", WaitFor("CoinText  \"950\""));
        Assert.Equal(550, UserOf("player.two@mail.example").WalletMoney);
        Assert.Contains(UserOf("player.two@mail.example").Notifications, n => n.Message == "You received 50 coins from Player One" && !n.Read);
    }

    [Fact]
    public void RetryResendsTheRefusedSignInAndClosingTheMoneyPopupRefreshesTheBalance()
    {
        StartGame();
        Settle();
        string sUrl = Configuration.Instance.sServerUrl;
        Configuration.Instance.sServerUrl = sUrl + "missing/";
        Do("key Space", "click LoginScreen NormalLogin");
        // A wrong path gets Server not found with no retry, while a closed port gets the
        // connection warning with a Retry button.
        Assert.DoesNotContain("RetryButton", Alert("Server not found!"));
        Configuration.Instance.sServerUrl = "http://localhost:" + ClosedPort() + "/";
        Do("click LoginScreen NormalLogin");
        string sScreen = Alert("Please check your internet connection!");
        Assert.Contains("RetryButton", sScreen);
        Assert.Contains("Warning", sScreen);
        Configuration.Instance.sServerUrl = sUrl;
        // Retry resends the refused sign-in against the restored URL and reaches the hub with no
        // alert left.
        Do("click PopupCanvas RetryButtonClick");
        Assert.DoesNotContain("AlertPopup", WaitFor("NameText  \"Player One\""));
        Settle();
        PopupCanvas.Instance.ShowMoneyRecivedPopup("You received 100 coins");
        Assert.Contains("MoneyReceivedText  \"You received 100 coins\"", Show());
        // The wallet changes only on the server record, so the 1100 shown after closing the popup
        // must come from a fresh balance read.
        UserOf("player.one@mail.example").WalletMoney = 1100;
        Do("click PopupCanvas HideMoneyRecivedPopup");
        Assert.DoesNotContain("MoneyReceivedPopup", WaitFor("CoinText  \"1100\""));
    }

    [Fact]
    public void EveryRequestAnsweredSessionExpiredGoesBackToSignIn()
    {
        StartGame();
        foreach (string[] arrSteps in new[]
        {
            new[] { "click GameSelectionPanel RankingOnClick" },
            new[] { "click GameSelectionPanel NotificationPanelOpenButtonClick" },
            new[] { "click GameSelectionPanel OnclickThreeDigitGold" },
            new[] { "click GameSelectionPanel AddCoinOnClick", "wait 0.6", "click AddCoinPanel CloseOnclick" },
            new[] { "click GameSelectionPanel RedeemOnClick", "wait 0.6", "type RedeemAmount 5", "click RedeemPanel Redeem" },
            new[] { "click GameSelectionPanel SendGiftOnClick", "wait 0.6", "type GiftPlayerId P1002", "type GiftAmount 5", "click SendGiftPanel SendGift" },
        })
        {
            Restart();
            SignIn();
            // The test relies on opening and closing another connection as player one to make the
            // next request come back session-expired.
            new SocketPlayer(server, "player.one@mail.example").Dispose();
            Do(arrSteps);
            Assert.Contains("LoginScreen", Alert(Store.SESSION_EXPIRED));
            // Each case must land on the login screen with the logged-in flag stored as false.
            Assert.Equal(Constant.FALSE, Database.Instance.GetString(Database.Key.IS_LOGGEDIN));
        }
    }
}
