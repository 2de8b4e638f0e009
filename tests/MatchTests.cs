/*
 * Plays rounds of the number game against socket clients signed in as the other test accounts,
 * alternating game frames with Send and Expect on the socket side. The coin figures follow from
 * player one starting at 1000 and player two at 500. Stake buttons 0 to 2 give 10, 20 and 50, and
 * the players holding the winning number share 80 percent of the pot. Other tests cover refused
 * stakes, rematch, seats, the rules panel and an unreachable socket.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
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
            // Player two asks for a game at the same stake with its token and is seated in player
            // one's room.
            two.Send("game_request", "access_token", two.sToken, "amount", "20");
            WaitFor("Name  \"Player Two\"");
            two.Expect("game_start");
            two.Send("typing");
            WaitFor("Status  \"Typing...\"");
            // Both players send 456, so the round ends in a shared win.
            Do("click NumPad OnClickNumber 4", "click NumPad OnClickNumber 5", "click NumPad OnClickNumber 6", "click NumPad CloseButton");
            two.Send("ready", "number", "456");
            WaitFor("Status  \"Ready\"");
            two.Expect("game_result");
            // Two stakes of 20 make a pot of 40, and the winners' 80 percent, 32, is what PotText
            // shows on the result.
            string sScreen = WaitFor("WinningHeading  \"You Win\"", 5);
            Assert.Contains("PotText  \"32\"", sScreen);
            sScreen = WaitFor("MainUserCrown", 4);
            // Only the text after "Player Two" is searched, so this crown belongs to the opponent.
            Assert.Contains("Crown", sScreen.Substring(sScreen.IndexOf("Player Two")));
            // Each winner gets half of 32: 1000 − 20 + 16 = 996.
            WaitFor("CoinText  \"996\"", 3);
        }
        Assert.Equal(996, UserOf("player.one@mail.example").WalletMoney);
        Assert.Equal(1, GameManager.Instance.iWinCount);
    }

    [Fact]
    public void AStakeOverTheCoinsIsRefusedAndOneWithinJoinsARoomUntilNoOpponentComes()
    {
        StartGame("--wait", "2");
        UserOf("player.one@mail.example").WalletMoney = 30;
        SignIn();
        OpenStakes();
        // Opening the stakes enters GAME_REQUEST_STATE, and Escape back to the LEVEL screen
        // returns the machine to NONE.
        Assert.Equal(State.TransitionState.GAME_REQUEST_STATE, FSMCreateInstance<GameFSM>.Instance.eCurrentState);
        Do("key Escape");
        WaitFor("LEVEL");
        Assert.Equal(State.TransitionState.NONE, FSMCreateInstance<GameFSM>.Instance.eCurrentState);
        Settle();
        OpenStakes();
        Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 2");
        // With 30 coins the 50 stake is refused and play does not open, while the 20 stake then
        // fits.
        Assert.DoesNotContain("GamePlayPanel", Alert("Insufficient Coin"));
        Do("click PopupCanvas HideAlertPopUp", "click BetAmountSelectionPanel BetAmountSelectButtonClick 1");
        string sScreen = WaitFor("WaitingText");
        // While the room waits, the shown coins stay at 30 and the stored stake is 20. With no one
        // joining, the wait ends in the no-opponent alert and the LEVEL screen.
        Assert.Contains("CoinText  \"30\"", sScreen);
        Assert.DoesNotContain("BetAmountSelectionPanel", sScreen);
        Assert.Equal("20", Database.Instance.GetString(Database.Key.AMOUNT));
        Alert("No opponent found", 8);
        WaitFor("LEVEL");
    }

    [Fact]
    public void RematchYesPlaysTheNextRoundAtTheStakeAndNoSummarisesTheSession()
    {
        StartGame("--wait", "3", "--typing", "2", "--rematch", "7");
        using (SocketPlayer two = SignInAgainstPlayerTwo())
        {
            // Both rounds are the same shared win at 20. The first is answered yes to the rematch
            // and the second no.
            for (int i = 0; i < 2; i++)
            {
                two.Expect("game_start");
                WaitFor("PotText  \"40\"");
                Do("click NumPad OnClickNumber 4", "click NumPad OnClickNumber 5", "click NumPad OnClickNumber 6", "click NumPad CloseButton");
                two.Send("ready", "number", "456");
                two.Expect("rematch_request", 15);
                WaitFor("RematchText  \"Do you want to play again?\"");
                if (i == 0)
                {
                    two.Send("rematch_accept");
                    two.Expect("rematch_accepted");
                    // No frame runs until the server has had 50 ms to answer, while the old seats still stand.
                    Player.Find("RematchPopup").GetComponent<RematchPanel>().YesButtonClicked();
                    Thread.Sleep(50);
                    Player.Frame();
                    string sScreen = Show();
                    // After one frame the next stake is already taken, 996 − 20 = 976, and the
                    // opponent's seat stays empty until it is filled again.
                    Assert.Contains("CoinText  \"976\"", sScreen);
                    Assert.DoesNotContain("Player Two", sScreen);
                    WaitFor("Name  \"Player Two\"");
                }
            }
            Do("click RematchPopup NoButtonClicked");
            // Answering no sends a leave carrying player one's own user id to player two.
            Assert.Equal(Database.Instance.GetString(Database.Key.USER_ID), two.Expect("leave").GetProperty("user_id").GetString());
            // The summary counts two wins: 40 staked and 32 returned, so 8 lost. It shows no
            // Warning heading line and the rematch popup is gone.
            string sSummary = Alert("2 Win    0 Lose \nYou Lose 8 coin");
            Assert.DoesNotMatch("(?m)^ *Warning\r?$", sSummary);
            Assert.DoesNotContain("RematchPopup", sSummary);
        }
        Assert.Equal(992, UserOf("player.one@mail.example").WalletMoney);
    }

    [Fact]
    public void ANumberThatTheServerGaveThePlayerAndThatWinsReadsYouWinBesideTheCrown()
    {
        StartGame("--wait", "2", "--typing", "30");
        using (SocketPlayer two = SignInAgainstPlayerTwo())
        {
            two.Expect("game_start");
            WaitFor("PotText  \"40\"");
            // The result is fired straight on the game's server object. Player one's number equals
            // the winning 123, so the view must show You Win and the main crown.
            GamePlay.Instance.server.FireGameResultSuccess("{\"winning_number\":\"123\",\"players\":[{\"user_id\":\"" + Database.Instance.GetString(Database.Key.USER_ID)
                + "\",\"number\":\"123\",\"winning_amount\":\"32\"},{\"user_id\":\"" + two.sUserId + "\",\"number\":\"456\",\"winning_amount\":\"0\"}]}");
            WaitFor("WinningHeading  \"You Win\"");
            WaitFor("MainUserCrown");
        }
    }

    [Fact]
    public void APlayerLeftAloneInTheRoundIsGivenANumberThatWinsAndTheCoinsAreAdded()
    {
        StartGame("--wait", "2", "--typing", "3");
        using (SocketPlayer two = SignInAgainstPlayerTwo())
        {
            two.Expect("game_start");
            WaitFor("PotText  \"40\"");
            two.Send("leave");
            WaitUntil(s => !s.Contains("Player Two"));
            // Left alone, player one is shown a three-digit number with the crown and gets the
            // whole 32: 1000 − 20 + 32 = 1012.
            Assert.Matches("UserNumber  \\[\\d{3}\\]", WaitFor("MainUserCrown", 10));
            WaitFor("CoinText  \"1012\"");
        }
    }

    [Fact]
    public void RematchWithFewerCoinsThanTheStakeAfterASharedWinSaysInsufficientBalanceAndLeaves()
    {
        StartGame("--wait", "2", "--typing", "2", "--rematch", "1");
        // The 20 stake leaves 0 and the shared win returns 16, which is below the 20 a rematch
        // needs. Yes must therefore raise Insufficient Balance, return to LEVEL and send a leave.
        UserOf("player.one@mail.example").WalletMoney = 20;
        using (SocketPlayer two = SignInAgainstPlayerTwo())
        {
            two.Expect("game_start");
            Do("click NumPad OnClickNumber 4", "click NumPad OnClickNumber 5", "click NumPad OnClickNumber 6", "click NumPad CloseButton");
            two.Send("ready", "number", "456");
            two.Expect("rematch_request", 10);
            WaitFor("RematchText");
            Do("click RematchPopup YesButtonClicked");
            Alert("Insufficient Balance");
            WaitFor("LEVEL");
            two.Expect("leave");
        }
    }

    [Fact]
    public void TheRulesPanelOpensAndClosesAfterItsClip()
    {
        StartGame("--wait", "30");
        SignIn();
        OpenStakes();
        Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 0");
        Assert.DoesNotContain("GameRules", WaitFor("WaitingText"));
        Do("click GamePlayPanel HelpPanelOpenButtonClick");
        Assert.Contains("GameRules", Show());
        CloseAfterItsClip("click GamePlayPanel HelpPanelCloseButtonClick", "GameRules");
    }

    [Fact]
    public void ALeavingPlayersSeatIsFreedForTheNextAndNoSeatIsShared()
    {
        StartGame("--wait", "30");
        // Players three and four are made verified and unblocked so they can join by socket.
        UserOf("player.three@mail.example").Verified = true;
        UserOf("player.four@mail.example").Blocked = false;
        SignIn();
        OpenStakes();
        Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 0");
        SocketPlayer[] arrOthers = new[] { "two", "three", "four" }.Select(s => new SocketPlayer(server, "player." + s + "@mail.example")).ToArray();
        // Seats lists each seated user as the second word of its name plus the index of its end
        // position in arrUserPos, so "Player Two" at position 0 gives "Two0".
        Func<string> Seats = () => string.Join(" ", GameManager.Instance.goUserContainer.transform.Cast<Transform>().Select(t => t.GetComponent<User>())
            .Select(u => u.txtName.text.Split(' ')[1] + Array.IndexOf(GameManager.Instance.arrUserPos, u.endPos)));
        // Step makes one player join at 10 or leave, then runs up to 300 frames until the seats
        // match before asserting.
        Action<int, string, string> Step = (i, sEvent, sSeats) =>
        {
            if (sEvent == "leave") arrOthers[i].Send("leave"); else arrOthers[i].Join("10");
            for (int n = 0; n < 300 && Seats() != sSeats; n++) Player.Frame();
            Assert.Equal(sSeats, Seats());
        };
        Step(0, "join", "Two0");
        Step(1, "join", "Two0 Three1");
        Step(2, "join", "Two0 Three1 Four2");
        // When Three leaves, seat 1 is freed. On its return Three takes seat 3, and Four, after
        // leaving seat 2, comes back to seat 1, so no index is ever held twice.
        Step(1, "leave", "Two0 Four2");
        Step(1, "join", "Two0 Four2 Three3");
        Step(2, "leave", "Two0 Three3");
        Step(2, "join", "Two0 Three3 Four1");
        Do("click GamePlayPanel LeaveButton");
        // Leave events for other users may arrive first, so events are read until one carries
        // player one's id.
        while (arrOthers[0].Expect("leave").GetProperty("user_id").GetString() != Database.Instance.GetString(Database.Key.USER_ID)) { }
        WaitFor("LEVEL");
        Array.ForEach(arrOthers, p => p.Dispose());
    }

    [Fact]
    public void ThreeWinnersShareEightyPercentOfThePotAndThePadWantsThreeDigits()
    {
        StartGame("--wait", "2", "--typing", "4", "--rematch", "9");
        UserOf("player.three@mail.example").Verified = true;
        SignIn();
        OpenStakes();
        using (SocketPlayer two = new SocketPlayer(server, "player.two@mail.example"), three = new SocketPlayer(server, "player.three@mail.example"))
        {
            Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 2");
            two.Join("50");
            three.Join("50");
            two.Expect("game_start");
            Assert.Contains("PotText  \"150\"", WaitFor("NumPad"));
            Do("click NumPad OnclickRandomNumber");
            // The random button fills three digits with a non-zero first digit, and the four
            // deletes clear them with one to spare.
            Assert.Matches("UserNumber  \\[[1-9]\\d\\d\\]", Show());
            Do("click NumPad DeleteString", "click NumPad DeleteString", "click NumPad DeleteString", "click NumPad DeleteString");
            Do("click NumPad OnClickNumber 7", "click NumPad OnClickNumber 7", "click NumPad CloseButton");
            // Two digits are refused with the pad still open, and a third digit lets it close and
            // passes player one's ready on to player two.
            Assert.Contains("NumPad", Alert("Please enter three number!"));
            Do("click NumPad OnClickNumber 7", "click NumPad CloseButton");
            Assert.DoesNotContain("NumPad", Show());
            Assert.Equal(Database.Instance.GetString(Database.Key.USER_ID), two.Expect("ready").GetProperty("user_id").GetString());
            two.Send("ready", "number", "777");
            three.Send("ready", "number", "777");
            // All three send 777, so 80 percent of 150, which is 120, is split into 40 each. That
            // gives 1000 − 50 + 40 = 990 for player one and 500 − 50 + 40 = 490 for player two.
            Assert.Contains("PotText  \"120\"", WaitFor("WinningHeading  \"You Win\"", 8));
            string sScreen = WaitFor("CoinText  \"990\"", 6);
            Assert.Equal(3, Regex.Matches(sScreen, "Crown").Count);
        }
        Assert.Equal(990, UserOf("player.one@mail.example").WalletMoney);
        Assert.Equal(490, UserOf("player.two@mail.example").WalletMoney);
    }

    [Fact]
    public void AnUnreachableGameSocketIsReported()
    {
        StartGame();
        SignIn();
        // The port is closed after sign-in, so the failure is reported on opening the stakes and
        // again on choosing one.
        Configuration.Instance.iSocketPort = ClosedPort();
        OpenStakes();
        Alert("Could not reach the game server!");
        Do("click PopupCanvas HideAlertPopUp", "click BetAmountSelectionPanel BetAmountSelectButtonClick 0");
        Alert("Could not reach the game server!");
    }
}
