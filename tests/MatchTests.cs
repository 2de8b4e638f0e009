using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    [Fact]
    public void ARoundSeatsTheOpponentRevealsAndCrownsTheWinnerWithThePot()
    {
        StartGame("--wait", "2", "--typing", "3", "--rematch", "7");
        SignIn();
        Do("click GameSelectionPanel OnclickThreeDigitGold");
        WaitFor("Amount1  \"20\"");
        Settle();
        using (SocketPlayer two = new SocketPlayer(server, "player.two@mail.example"))
        {
            Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 1");
            two.Send("game_request", "access_token", two.sToken, "amount", "20");
            WaitFor("Name  \"Player Two\"");
            two.Expect("game_start");
            two.Send("typing");
            WaitFor("Status  \"Typing...\"");
            Do("click NumPad OnClickNumber 4", "click NumPad OnClickNumber 5", "click NumPad OnClickNumber 6", "click NumPad CloseButton");
            two.Send("ready", "number", "456");
            WaitFor("Status  \"Ready\"");
            two.Expect("game_result");
            string sScreen = WaitFor("WinningHeading  \"You Win\"", 5);
            Assert.Contains("PotText  \"32\"", sScreen);
            sScreen = WaitFor("MainUserCrown", 4);
            Assert.Contains("Crown", sScreen.Substring(sScreen.IndexOf("Player Two")));
            WaitFor("CoinText  \"1016\"", 3);
        }
        Assert.Equal(996, UserOf("player.one@mail.example").WalletMoney);
        Assert.Equal(1, GameManager.Instance.iWinCount);
    }
}
