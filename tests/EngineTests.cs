using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EngineTests : GameTest
{
    [Fact]
    public void SoundsPlayOnlyAsTheStoredSettingsSay()
    {
        StartGame("--wait", "7", "--typing", "3", "--rematch", "9");
        // The settings are written before the first Settle, so the opening frames already start
        // the music while taps stay silent.
        Database.Instance.PutString(Database.Key.MUSIC, "1");
        Database.Instance.PutString(Database.Key.SOUND, "0");
        Assert.Contains("AudioManager  playing Music", Settle());
        Do("key Space", "click LoginScreen NormalLogin");
        Assert.DoesNotContain("playing Tap", Show());
        WaitFor("LEVEL");
        OpenStakes();
        // Sound is switched on, off and on again mid-match, and each assertion that follows checks
        // the setting in force at that moment.
        Database.Instance.PutString(Database.Key.SOUND, "1");
        using (SocketPlayer two = new SocketPlayer(server, "player.two@mail.example"))
        {
            // Stake index 0 is the one that player two then joins with amount 10.
            Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 0");
            Assert.Contains("playing Tap", Show());
            Assert.Contains("WaitingTimer  playing Timer", WaitFor("WaitingText"));
            WaitFor("WaitingTimer  playing Warning", 3);
            two.Join("10");
            Database.Instance.PutString(Database.Key.SOUND, "0");
            two.Expect("game_start");
            Do("click NumPad OnClickNumber 1", "click NumPad OnClickNumber 2");
            string sScreen = WaitFor("TypingTimer");
            Assert.DoesNotContain("playing Timer", sScreen);
            Assert.DoesNotContain("playing Key", sScreen);
            Database.Instance.PutString(Database.Key.SOUND, "1");
            Do("click NumPad OnClickNumber 3");
            Assert.Contains("NumPad  playing Key", Show());
            two.Expect("game_result");
            WaitFor("WinningAudio  playing Spin", 2);
            WaitFor("WinningAudio  playing Winning", 4);
        }
    }

    [Fact]
    public void TextStylesSetSizeBestFitTheFontAndAShadowOnHeadingsOnly()
    {
        StartGame();
        SignIn();
        Do("click GameSelectionPanel RedeemOnClick");
        Settle();
        Do("click RedeemPanel CloseOnclick");
        Settle();
        foreach ((string sName, int iSize) in new[] { ("Title", 90), ("NameText", 65), ("LevelText", 50) })
        {
            Text txt = Player.Find(sName).GetComponent<Text>();
            // Every heading must get best fit from 20 up to its own size, and all of them must use
            // the same font.
            Assert.Equal((iSize, true, 20, iSize, "POPPINS-SEMIBOLD_0"), (txt.fontSize, txt.resizeTextForBestFit, txt.resizeTextMinSize, txt.resizeTextMaxSize, txt.font?.name));
            Assert.Equal(sName == "Title" ? 1 : 0, txt.gameObject.GetComponents<Shadow>().Length);
        }
        Shadow shadow = Player.Find("Title").GetComponent<Shadow>();
        Assert.Equal((new Color(0f, 0f, 0f, 1f), new Vector2(5f, -1f)), (shadow.effectColor, shadow.effectDistance));
    }

    [Fact]
    public void CountdownsShowMinutesAndSecondsAndTurnRedInTheLastSix()
    {
        StartGame("--wait", "8", "--typing", "2", "--rematch", "1");
        SignIn();
        OpenStakes();
        using (SocketPlayer two = new SocketPlayer(server, "player.two@mail.example"))
        {
            Do("click BetAmountSelectionPanel BetAmountSelectButtonClick 0");
            // The first shown second of the wait, 00 : 07, is not red; red must appear by 00 : 05.
            Assert.DoesNotContain("red", WaitFor("TimerText  \"00 : 07\""));
            WaitFor("TimerText  \"00 : 05\"  red", 3);
            two.Join("10");
            two.Expect("game_start", 8);
            // The regex pins the TimerText line directly under TypingTimer, so a TimerText from
            // another countdown cannot satisfy it.
            WaitUntil(s => Regex.IsMatch(s, "TypingTimer[^\n]*\n *TimerText  \"00 : 14\"\r?\n"));
            WaitFor("RematchCountdown  \"00 : 09\"", 5);
            WaitFor("RematchCountdown  \"00 : 08\"", 2);
        }
    }
}
