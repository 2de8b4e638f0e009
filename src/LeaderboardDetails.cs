/*
 * Fills one leaderboard row with rank, name, coin text and a profile picture downloaded from a
 * URL. When no URL is given it falls back to the configured dummy image URL. Each SetData call
 * loads a fresh texture and frees the one from the previous fill.
 */
using GWebUtility;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardDetails : MonoBehaviour
{
    public Text txtRank;
    public Text txtName;
    public Text txtCoin;
    public Image image;
    /// <summary>
    /// The last URL requested, after any dummy-URL substitution.
    /// </summary>
    public string sImageUrl;
    Texture2D downloadImage;

    void OnEnable()
    {
        
    }

    public void SetData(string _url, string _coin, string _name, string _rank)
    {
        txtRank.text = _rank;
        txtName.text = _name;
        txtCoin.text = _coin;
        // An empty URL becomes the dummy image URL, so a player with no picture still gets an
        // image request.
        if (_url.Length == 0)
        {
            _url = Configuration.Instance.GetDummyImageUrl();
        }
        sImageUrl = _url;
        LoadImage(_url);
    }

    void LoadImage(string _str)
    {
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        Debug.Log("Enter Load Image: " + _str);
        if (_str == null || _str == string.Empty)
        {
            _str = Configuration.Instance.GetDummyImageUrl();
        }
        // A row filled again lets go of the picture it loaded before.
        if (downloadImage)
        {
            // The sprite is destroyed only when it was built on the old texture, so a sprite
            // assigned some other way survives.
            if (image.sprite && image.sprite.texture == downloadImage) Destroy(image.sprite);
            Destroy(downloadImage);
        }
        downloadImage = new Texture2D(1, 1);
        Web.Create()
                .SetUrl(_str,
                        Web.RequestType.GET,
                        Web.ResponseType.IMAGE)
                .SetReferenceImage(downloadImage)
                .SetCache()
                .SetOnSuccessDelegate((_web, _response) =>
                {
                    // A full-texture sprite with a centred pivot, matching the downloaded image's
                    // size.
                    image.sprite = Sprite.Create(_response.GetImage(), new Rect(0, 0, _response.GetImage().width, _response.GetImage().height), new Vector2(0.5f, 0.5f));
                    _web.Close();
                    LoadingCanvas.Instance.HideLoadingPopUp();
                })
                .SetOnFailureDelegate((_web, _response) =>
                {
                    LoadingCanvas.Instance.HideLoadingPopUp();
                    if (_response.GetText().Contains("check the connectivity"))
                    {
                        PopupCanvas.Instance.ShowAlertPopUp("Please check your internet connection!", true);
                    }
                    else
                    {
                        PopupCanvas.Instance.ShowAlertPopUp("Server not found!", false);
                    }
                    Debug.Log(_response.GetText() + "image url: " + _str);
                    _web.Close();
                    LoadingCanvas.Instance.HideLoadingPopUp();
                })
                .Connect(false);
        // Stores the configured API key, as the other web calls here do.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }
}
