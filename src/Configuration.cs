/// <summary>
/// Where the game's server and its game socket are. Both default to this machine; the game's start
/// may point them elsewhere.
/// </summary>
public class Configuration
{
    public static readonly Configuration Instance = new Configuration();

    public enum ApiKey
    {
        LOGIN, OTP_VERIFICATION, CURRENT_BALANCE, AMOUNT_LIST, NOTIFICATION_LIST, LEADERBOARD, REDEEM, SEND_GIFT
    }

    public string sServerUrl = "http://localhost:5080/";
    public string sSocketHost = "localhost";
    public int iSocketPort = 5081;
    /// <summary>
    /// The API that GetApi gave last; callers store it after each request to match a retry against.
    /// </summary>
    public string sConfigurationApiKey = string.Empty;

    public string GetApi(ApiKey _key)
    {
        sConfigurationApiKey = _key.ToString();
        return sServerUrl + "api/" + _key.ToString().ToLowerInvariant();
    }

    public string GetDummyImageUrl()
    {
        return sServerUrl + "images/dummy.png";
    }
}
