/// <summary>
/// Form-field and header names of the server's requests, and the values stored under IS_LOGGEDIN and
/// IS_FB_LOGGEDIN.
/// </summary>
public static class Constant
{
    public const string GAME_ID = "game_id";
    public const string ACCESS_TOKEN = "access_token";
    public const string EMAIL = "email";
    public const string PASSWORD = "password";
    public const string OTP = "otp";
    public const string AMOUNT = "amount";
    public const string PLAYER_ID = "player_id";
    public const string MOBILE_BANKING = "mobile_banking";
    public const string MOBILE_NUMBER = "mobile_no";
    public const string DETAILS = "details";
    public const string TRUE = "true";
    public const string FALSE = "false";
}
