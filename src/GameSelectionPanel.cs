/*
 * Drives the main hub screen shown after login. It shows the player's coins, level, XP bar, name,
 * profile picture and unread-notification badge, and routes button taps to other pages, scenes,
 * popups and Facebook actions. Each time the panel is enabled it posts to the current-balance
 * endpoint, writes the returned wallet, level and XP into Database, then refreshes the labels from
 * Database, so the stored values and the screen stay in step. The profile picture is fetched once,
 * in Awake, from the stored image URL. While enabled it listens to the popup's retry event and
 * repeats the balance call, and it drops that subscription in OnDisable.
 */
using GWebUtility;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameSelectionPanel : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake keeps this slot. NotificationPanel reaches through it to hide the
    /// unread badge.
    /// </summary>
    public static GameSelectionPanel instance;
    public GameObject goGameHolder;
    public Image imgSoundImage;
    public Text txtCoinText;
    public Text txtName;
    public Text txtLevelNumber;
    public Text txtUnreadNotificationCount;
    public Image imgUserImage;
    public GameObject goInviteButton;
    public GameObject goLoginWithFacebookButton;
    public string sSelectedImageUrl;
    public GameObject goChangeImagePanel;

    public Image imgXPLevelfillbar;

    public GameObject goNotificationPanel;

    public GameObject goVersionNotMatchPanel;

    /// <summary>
    /// A 1x1 placeholder texture, created in LoadImage and handed to the image request as its
    /// reference image.
    /// </summary>
    Texture2D downloadImage;
    string strImageUrl;

    private void Awake() 
    {
        if (instance == null)
        {
            instance = this;
        }
        // Reads the URL saved at login, which is the dummy URL when the server sent no image, so
        // Database must already hold it when this panel wakes.
        LoadImage(Database.Instance.GetString(Database.Key.IMAGE));
    }

    private void OnEnable() 
    {
        // Subscribed on every enable and removed in OnDisable, so a retry from the shared popup
        // re-runs the balance call only while this panel is enabled.
        PopupCanvas.Instance.OnRetryInternet +=  OnRetryInternetConnection;
        // Refreshes coins, level, XP and the badge from the server each time the hub reappears,
        // not just on first load.
        CurrentBalenceAPICall();
        txtName.text = Database.Instance.GetString(Database.Key.NAME);
        // Only the exact Constant.FALSE value counts as not linked to Facebook. Any other stored
        // value shows Invite and hides the Facebook login button.
        if (Database.Instance.GetString(Database.Key.IS_FB_LOGGEDIN) == Constant.FALSE)
        {
            goInviteButton.SetActive(false);
            goLoginWithFacebookButton.SetActive(true);
        }
        else
        {
            goInviteButton.SetActive(true);
            goLoginWithFacebookButton.SetActive(false);
        }
    }

    public void OnDisable()
    {
        PopupCanvas.Instance.OnRetryInternet -=  OnRetryInternetConnection;
    }

    private void Update() 
    {
        // Escape is resolved in priority order. With the change-image panel open nothing happens.
        // Otherwise an open quit popup is dismissed with QuitNo, an open alert popup is hidden,
        // and when neither is showing the quit popup opens.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("The status of quitpopupCanvas............" + PopupCanvas.Instance.quitPopupCanvas.activeInHierarchy);
            if (gameObject.activeInHierarchy == true && PopupCanvas.Instance.quitPopupCanvas.activeInHierarchy == false && goChangeImagePanel.activeInHierarchy == false && PopupCanvas.Instance.popUpCanvas.activeInHierarchy == false)
            {
                Debug.Log("Enter into the Game Selection Panel");
                PopupCanvas.Instance.ShowQuitPopUp();
            }
            else if (PopupCanvas.Instance.quitPopupCanvas.activeInHierarchy == false && PopupCanvas.Instance.popUpCanvas.activeInHierarchy == true && goChangeImagePanel.activeInHierarchy == false)
            {
                PopupCanvas.Instance.HideAlertPopUp();
            }
            else if (PopupCanvas.Instance.quitPopupCanvas.activeInHierarchy == true && goChangeImagePanel.activeInHierarchy == false)
            {
                PopupCanvas.Instance.QuitNo();
            }
        }
    }

    public void OnclickThreeDigitGold()
    {
        AudioManager.Instance.ButtonTapSound();
        // Build index 2 is loaded only when the device reports some network path. NotReachable
        // shows the connection alert instead.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupCanvas.Instance.ShowAlertPopUp("Please check your internet connection!", true);
        }
        else
        {
            SceneManager.LoadScene(2);
        }
    }

    public void RedeemOnClick()
    {
        AudioManager.Instance.ButtonTapSound();
        // The close trigger starts this panel's exit animation while the UiController coroutine
        // brings up the named page. Every page button here uses the same pair.
        ClosePanelAnim();
        StartCoroutine(UiController.instance.ActiveSpecificPage("RedeemPanel"));
    }

    public void SettingOnclick()
    {
        AudioManager.Instance.ButtonTapSound();
        // Unlike the other page buttons, Settings is gated on reachability.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupCanvas.Instance.ShowAlertPopUp("Please check your internet connection!", true);
        }
        else
        {
            ClosePanelAnim();
            StartCoroutine(UiController.instance.ActiveSpecificPage("SettingPanel"));
        }
    }

    public void RankingOnClick()
    {
        AudioManager.Instance.ButtonTapSound();
        ClosePanelAnim();
        StartCoroutine(UiController.instance.ActiveSpecificPage("RankingPanel"));
    }

    public void SendGiftOnClick()
    {
        AudioManager.Instance.ButtonTapSound();
        ClosePanelAnim();
        StartCoroutine(UiController.instance.ActiveSpecificPage("SendGiftPanel"));
    }

    public void AddCoinOnClick()
    {
        AudioManager.Instance.ButtonTapSound();
        ClosePanelAnim();
        StartCoroutine(UiController.instance.ActiveSpecificPage("AddCoinPanel"));
    }

    void ClosePanelAnim()
    {
        GetComponent<Animator>().SetTrigger("TCloseGameSelcetion");
    }

    public void CurrentBalenceAPICall()
    {
        Debug.Log("GameId: " + Database.Instance.GetString(Database.Key.GAME_ID));
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        // An authenticated POST with the stored access token as a header and no body fields. The
        // result arrives later through one of the two delegates, so the loading popup stays up
        // until one of them runs.
        Web.Create()
                        .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.CURRENT_BALANCE),
                                Web.RequestType.POST,
                                Web.ResponseType.TEXT)
                        .AddHeader(Constant.ACCESS_TOKEN, Database.Instance.GetString(Database.Key.ACCESS_TOKEN))
                        .AddHeader("content-type", "application/x-www-form-urlencoded")
                        .SetOnSuccessDelegate((_web, _response) =>
                        {
                            JSONNode node = JSONNode.Parse(_response.GetText());
                            // Status "1" carries the balance, and "11" or "5" sign the player out.
                            // Any other status only closes the loading popup.
                            if (node["status"].Value == "1")
                            {
                                Database.Instance.PutString(Database.Key.GAME_COIN, node["result"]["wallet_money"].Value);
                                Database.Instance.PutString(Database.Key.XP_LEVEL, node["result"]["xp_level"].Value);
                                Database.Instance.PutString(Database.Key.XP_POINT, node["result"]["xp_point"].Value);

                                // Labels are read back from Database rather than from the node, so
                                // they show exactly what was just stored.
                                txtCoinText.text = Database.Instance.GetString(Database.Key.GAME_COIN);
                                txtLevelNumber.text = "LEVEL " + Database.Instance.GetString(Database.Key.XP_LEVEL);
                                // The update panel stays hidden only on an exact string match with
                                // Application.version. For example, "1.2" against "1.2.0" counts
                                // as a mismatch and shows it.
                                if (node["result"]["version"].Value != Application.version.ToString())
                                {
                                    Debug.Log("Not match");
                                    goVersionNotMatchPanel.SetActive(true);
                                }
                                else
                                {
                                    Debug.Log("Match");
                                    goVersionNotMatchPanel.SetActive(false);
                                }
                                // A count of 0 hides the badge's parent object. Any other value,
                                // for example 3, shows it with the text "3".
                                int result = int.Parse(node["result"]["unread_notification"].Value);
                                
                                if (result == 0)
                                {
                                    txtUnreadNotificationCount.transform.parent.gameObject.SetActive(false);
                                }
                                else
                                {
                                    txtUnreadNotificationCount.transform.parent.gameObject.SetActive(true);
                                    txtUnreadNotificationCount.text = result.ToString();
                                }
                                // The XP point string goes straight into fillAmount, which Unity
                                // clamps to 0..1. For example, "0.4" fills 40% on any device locale
                                // and any value of 1 or more shows full.
                                imgXPLevelfillbar.fillAmount = float.Parse(Database.Instance.GetString(Database.Key.XP_POINT), System.Globalization.CultureInfo.InvariantCulture);

                                Debug.Log(_response.GetText());
                                Debug.Log(Database.Instance.GetString(Database.Key.GAME_COIN));

                            }
                            else if (node["status"].Value == "11" || node["status"].Value == "5")
                            {
                                Debug.Log(node["message"].Value);
                                // Clears the logged-in flag before leaving, so the MainMenu scene
                                // sees the player as signed out. The scene load takes effect on
                                // the next frame, so the alert is still requested in this one.
                                Database.Instance.PutString(Database.Key.IS_LOGGEDIN, Constant.FALSE);
                                SceneManager.LoadScene("MainMenu");
                                PopupCanvas.Instance.ShowAlertPopUp(node["message"].Value, false);
                            }
                            // Runs after whichever status branch was taken, so an unrecognised
                            // status still clears the loading popup.
                            LoadingCanvas.Instance.HideLoadingPopUp();
                            _web.Close();
                        })
                        .SetOnFailureDelegate((_web, _response) =>
                        {
                            LoadingCanvas.Instance.HideLoadingPopUp();
                            // The failure text is matched against a fixed phrase to tell a
                            // connectivity problem, which gets the internet alert, from any other
                            // error, which is reported as server not found.
                            if (_response.GetText().Contains("check the connectivity"))
                            {
                                PopupCanvas.Instance.ShowAlertPopUp("Please check your internet connection!", true);
                            }
                            else
                            {
                                PopupCanvas.Instance.ShowAlertPopUp("Server not found!", false);
                            }
                            Debug.Log(_response.GetText());
                            _web.Close();
                        })
                        .Connect(false);
        // Records the configured API key in Database right after the request starts. Login's retry
        // handler compares the retry text against this stored value.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
        
    }

    /// <summary>
    /// Downloads the image at _str and shows it as the profile sprite, keeping the loading popup up
    /// until the reply arrives.
    /// </summary>
    void LoadImage(string _str)
    {
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        Debug.Log("Enter Load Image: " + _str);
        downloadImage = new Texture2D(1, 1);
        Web.Create()
                .SetUrl(_str,
                        Web.RequestType.GET,
                        Web.ResponseType.IMAGE)
                .SetReferenceImage(downloadImage)
                .SetOnSuccessDelegate((_web, _response) =>
                {
                    // The sprite covers the whole downloaded texture with a centred pivot, so it
                    // keeps the picture's own size and aspect.
                    imgUserImage.sprite = Sprite.Create(_response.GetImage(), new Rect(0, 0, _response.GetImage().width, _response.GetImage().height), new Vector2(0.5f, 0.5f));
                    Debug.Log("Success");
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
                    GLog.Log(_response.GetText());
                    _web.Close();
                    LoadingCanvas.Instance.HideLoadingPopUp();
                })
                .Connect(false);
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }

    public void ExitButtonClick()
    {
        AudioManager.Instance.ButtonTapSound();
        PopupCanvas.Instance.ShowQuitPopUp();
    }

    public void ChangeImageButtonClick()
    {
        AudioManager.Instance.ButtonTapSound();
        // While this panel is open, the Escape handling in Update does nothing.
        goChangeImagePanel.SetActive(true);
    }

    public void FacebookLoginButtonClick()
    {
        AudioManager.Instance.ButtonTapSound();
        FacebookController.Instance.FBLogin();
    }

    public void InviteButtonClick()
    {
        AudioManager.Instance.ButtonTapSound();
        FacebookController.Instance.FBAppInvite();
    }

    void OnRetryInternetConnection(string _str)
    {
        Debug.Log("String: " + _str);
        // Every retry event re-runs the balance call whatever text it carries. Login, by contrast,
        // filters on the stored API key.
        CurrentBalenceAPICall();
    }

    public void NotificationPanelCloseButtonClick()
    {
        // Plays the close clip first and deactivates the panel only after the clip's length in
        // seconds, so the animation is seen before the object disappears.
        Animation anim = goNotificationPanel.GetComponent<Animation>();
        anim.clip = anim.GetClip("NotificationCloseAnimation");
        anim.Play();
        Invoke("CloseNotificationPanel", anim.clip.length);
    }

    public void NotificationPanelOpenButtonClick()
    {
        // The object is activated before the clip plays because an Animation on an inactive object
        // does not play.
        goNotificationPanel.SetActive(true);
        Animation anim = goNotificationPanel.GetComponent<Animation>();
        anim.clip = anim.GetClip("NotificationOpenAnimation");
        anim.Play();
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently breaks the close button.
    /// </summary>
    void CloseNotificationPanel()
    {
        goNotificationPanel.SetActive(false);
    }

    public void UpdateButtonClick()
    {
        // Opens the store listing through the device's browser or store app.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.threedigit.gold&hl=en-GB&ah=7DS2QHUC1OQARCCEKHnwZ7tNn0A");
    }
}
