/*
 * Drives the login screen by command strings and checks what is shown and what is stored: a plain
 * sign-in reaching the hub, the form's refusals in the order they are raised, the links leading
 * off the login screen, and the mailed code that verifies an unverified account. Tests with
 * several cases call Restart before each one.
 */
using System.Text.RegularExpressions;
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

    [Fact]
    public void TheFormIsCheckedInOrderAndEveryRefusalIsShown()
    {
        StartGame();
        Settle();
        Do("click LoginScreen NormalLogin");
        Alert("Enter Email id");
        // The address has no dot after the @, so the format check refuses it before the empty
        // password is reported.
        Do("type EmailField player.one@mail", "click LoginScreen NormalLogin");
        Alert("invalid Email");
        Do("type EmailField player.one@mail.example", "click LoginScreen NormalLogin");
        Alert("Enter Password");
        // Fields keep their text between steps, so only the password is typed here and the valid
        // email from the previous step stays.
        Do("type PasswordField wrong", "click LoginScreen NormalLogin");
        Alert("Invalid email or password");
        Do("type EmailField player.four@mail.example", "type PasswordField PASSWORD_PLACEHOLDER", "click LoginScreen NormalLogin");
        Alert("Your account has been blocked");
        // The password typed above is kept and only the account changes, to one that passes the
        // checks but is sent to the code screen instead of the hub.
        Do("type EmailField player.three@mail.example", "click LoginScreen NormalLogin");
        WaitFor("OTPField");
        Assert.DoesNotContain("LoginScreen", Settle());
        Assert.Equal("player.three@mail.example", Database.Instance.GetString(Database.Key.EMAIL));
        // Reaching the code screen stores the email but leaves the logged-in flag empty.
        Assert.Equal("", Database.Instance.GetString(Database.Key.IS_LOGGEDIN));
    }

    [Fact]
    public void TheLoginLinksOpenTheirPages()
    {
        StartGame();
        // Escape on the login screen is expected to open the same splash page as its link.
        foreach ((string sDo, string sPage) in new[] { ("click LoginScreen SignUp", "SignUpScreen"), ("click LoginScreen ForgotPasswordOnclick", "ForgotPassword"),
            ("click LoginScreen OpenSplashPage", "SplashScreen"), ("key Escape", "SplashScreen") })
        {
            Restart();
            Settle();
            Do(sDo);
            string sScreen = Settle();
            Assert.Contains("Title  \"" + sPage + "\"", sScreen);
            Assert.DoesNotContain("LoginScreen", sScreen);
        }
    }

    [Fact]
    public void TheMailedCodeSignsAnUnverifiedPlayerIn()
    {
        StartGame();
        Settle();
        // The code appears only in the console output, so the sign-in that mails it runs inside
        // the capture.
        string sMail = ConsoleOutputOf(() =>
        {
            Do("type EmailField player.three@mail.example", "type PasswordField PASSWORD_PLACEHOLDER", "click LoginScreen NormalLogin");
            WaitFor("OTPField");
        });
        Settle();
        Do("type OTPField 0000", "click OTPVerificationScreen OTPVerification");
        Alert("Invalid OTP");
        Do("type OTPField " + Regex.Match(sMail, @"OTP for player.three@mail.example: (\d+)").Groups[1].Value, "click OTPVerificationScreen OTPVerification");
        string sHub = WaitFor("NameText  \"Player Three\"");
        Assert.DoesNotContain("AlertPopup", sHub);
        Assert.Equal(Constant.TRUE, Database.Instance.GetString(Database.Key.IS_LOGGEDIN));
        Assert.True(UserOf("player.three@mail.example").Verified);
    }
}
