using UnityEngine;

/// <summary>
/// The player's stored session, profile and settings, kept in PlayerPrefs under each key's name. A
/// missing key reads "".
/// </summary>
public class Database
{
    public static readonly Database Instance = new Database();

    public enum Key
    {
        ACCESS_TOKEN, AMOUNT, API, AVATAR_ID, AVATAR_TYPE, EMAIL, GAME_COIN, GAME_ID, IMAGE, IS_FB_LOGGEDIN,
        IS_LOGGEDIN, MOBILE_NUMBER, MUSIC, NAME, PLAYER_ID, SOUND, USER_ID, XP_LEVEL, XP_POINT
    }

    public bool HasKey(Key _key)
    {
        return PlayerPrefs.HasKey(_key.ToString());
    }

    public string GetString(Key _key)
    {
        return PlayerPrefs.GetString(_key.ToString());
    }

    public void PutString(Key _key, string _value)
    {
        PlayerPrefs.SetString(_key.ToString(), _value);
    }
}
