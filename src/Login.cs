/*
 * Handles the email and password login screen. It validates the two fields, posts them to the
 * login endpoint and, on success, stores the session and profile in Database before switching to
 * the GameSelection scene. The other buttons play the screen's close animation and ask
 * UiController to show the sign-up, splash, OTP or forgot-password page. While enabled it listens
 * for the popup's retry event and repeats the login call, but only for retries whose text carries
 * the stored API key. Fields are cleared on every enable, so returning to the screen starts blank.
 */
using GWebUtility;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class Login : MonoBehaviour
{
    public InputField ifEmailField;
    public InputField ifPasswordField;

    public void OnEnable()
    {
        ResetInputField();
        // Paired with the unsubscribe in OnDisable, so a hidden login screen ignores retries.
        PopupCanvas.Instance.OnRetryInternet +=  OnRetryInternetConnection;
    }

    public void OnDisable()
    {
        PopupCanvas.Instance.OnRetryInternet -=  OnRetryInternetConnection;
    }
    
    void Update()
    {
        // The test logins fill only while neither field is being typed into, so a typed s or space stays.
        bool bTyping = ifEmailField.isFocused || ifPasswordField.isFocused;
        // Space and S each overwrite both fields with a fixed test account. Neither key submits,
        // so NormalLogin is still needed.
        if(!bTyping && Input.GetKeyDown(KeyCode.Space))
        {
            ifEmailField.text = "player.one@mail.example";
            ifPasswordField.text = "PASSWORD_PLACEHOLDER";
        }
        if(!bTyping && Input.GetKeyDown(KeyCode.S))
        {
            ifEmailField.text = "player.two@mail.example";
            ifPasswordField.text = "PASSWORD_PLACEHOLDER";
        }
        // Escape is not gated on focus, so it leaves for the splash page even while typing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OpenSplashPage();
        }
    }

    public void ResetInputField()
    {
        ifEmailField.text = string.Empty;
        ifPasswordField.text = string.Empty;
    }

    public void SignUp()
    {
        AudioManager.Instance.ButtonTapSound();
        // Each navigation method pairs a close trigger on this object's Animator with a
        // UiController coroutine that activates the named page.
        gameObject.GetComponent<Animator>().SetTrigger("tLoginScreenClose");
        StartCoroutine(UiController.instance.ActiveSpecificPage("SignUpScreen"));
    }

    public void OpenSplashPage()
    {
        AudioManager.Instance.ButtonTapSound();
        gameObject.GetComponent<Animator>().SetTrigger("tLoginScreenClose");
        StartCoroutine(UiController.instance.ActiveSpecificPage("SplashScreen"));
    }

    public void OpenOTPScreen()
    {
        AudioManager.Instance.ButtonTapSound();
        // Fired with the tSignUpScreenClose trigger. It is called from the status "6" login reply
        // as well as from a button.
        gameObject.GetComponent<Animator>().SetTrigger("tSignUpScreenClose");
        StartCoroutine(UiController.instance.ActiveSpecificPage("OTPVerificationScreen"));
    }

    public void ForgotPasswordOnclick()
    {
        AudioManager.Instance.ButtonTapSound();
        gameObject.GetComponent<Animator>().SetTrigger("tLoginScreenClose");
        StartCoroutine(UiController.instance.ActiveSpecificPage("ForgotPassword"));
    }

    public void NormalLogin()
    {
        AudioManager.Instance.ButtonTapSound();
        // The tap sound plays even when validation then fails.
        CheckInputFieldValidation();
    }

    public void CheckInputFieldValidation()
    {
        // Checks run in order and stop at the first failure: empty email, then email format
        // through the Validate component on this object, then empty password. The request is sent
        // only when all pass. For example, a malformed email with an empty password reports the
        // email.
        Validate validate = GetComponent<Validate>();
        if (string.IsNullOrEmpty(ifEmailField.text))
        {
            GLog.Log("email not null");
            PopupCanvas.Instance.ShowAlertPopUp("Enter Email id", false);
            return;
        }
        else
        {
            if (validate.ValidateEmail(ifEmailField.text) == Validate.ErrorCode.INVALID)
            {
                GLog.Log("email incorrect");
                PopupCanvas.Instance.ShowAlertPopUp("invalid Email", false);
                return;
            }
            else if (string.IsNullOrEmpty(ifPasswordField.text))
            {
                GLog.Log("password not null");
                PopupCanvas.Instance.ShowAlertPopUp("Enter Password", false);
                return;
            }
            else
            {
                LoginAPIcall();
            }
        }
    }

    void LoginAPIcall()
    {
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        // An unauthenticated POST carrying the email and password as form fields. The outcome is
        // handled in one of the two delegates.
        Web.Create()
                        .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.LOGIN), 
                                Web.RequestType.POST,
                                Web.ResponseType.TEXT)
                        .AddField(Constant.EMAIL, ifEmailField.text)
                        .AddField(Constant.PASSWORD, ifPasswordField.text)
                        .SetOnSuccessDelegate((_web, _response) =>
                        {
                            JSONNode node = JSONNode.Parse(_response.GetText());
                            if (node["status"].Value == "1")
                            {
                                Debug.Log("successful login");
                                PopupCanvas.Instance.HideAlertPopUp();
                                // LoadScene takes effect on the next frame, so the Database writes
                                // below still finish before GameSelectionPanel.Awake reads the
                                // stored name and image URL.
                                SceneManager.LoadScene("GameSelection");
                                Database.Instance.PutString(Database.Key.ACCESS_TOKEN, node["result"]["access_token"].Value);
                                Database.Instance.PutString(Database.Key.EMAIL, node["result"]["email"].Value);
                                Database.Instance.PutString(Database.Key.PLAYER_ID, node["result"]["player_id"].Value);
                                Database.Instance.PutString(Database.Key.GAME_COIN, node["result"]["wallet_money"].Value);
                                Database.Instance.PutString(Database.Key.NAME, node["result"]["name"].Value);
                                Database.Instance.PutString(Database.Key.MOBILE_NUMBER, node["result"]["mobile_no"].Value);
                                Database.Instance.PutString(Database.Key.XP_LEVEL, node["result"]["xp_level"].Value);
                                Database.Instance.PutString(Database.Key.XP_POINT, node["result"]["xp_point"].Value);
                                Database.Instance.PutString(Database.Key.USER_ID, node["result"]["id"].Value);
                                // An empty image field stores the dummy URL, so later image loads
                                // get a non-empty URL.
                                if (node["result"]["image"].Value == string.Empty)
                                {
                                    Database.Instance.PutString(Database.Key.IMAGE, Configuration.Instance.GetDummyImageUrl());
                                }
                                else
                                {
                                    Database.Instance.PutString(Database.Key.IMAGE, node["result"]["image"].Value);
                                }
                                // Marks a normal, non-Facebook session. GameSelectionPanel reads
                                // the Facebook flag to choose between the Facebook login and
                                // Invite buttons.
                                Database.Instance.PutString(Database.Key.IS_LOGGEDIN, Constant.TRUE);
                                Database.Instance.PutString(Database.Key.IS_FB_LOGGEDIN, Constant.FALSE);

                            }
                            else if (node["status"].Value == "6")
                            {
                                Debug.Log("Verify OTP");
                                // Only the email is stored before moving to the OTP page. No token
                                // or profile is saved for this status.
                                Database.Instance.PutString(Database.Key.EMAIL, node["result"]["email"].Value);
                                OpenOTPScreen();
                            }
                            else if(node["status"].Value == "0")
                            {
                                // Statuses "0" and "12" both show the server's message. Any other
                                // unlisted status just closes the loading popup.
                                PopupCanvas.Instance.ShowAlertPopUp(node["message"].Value, false);
                                Debug.Log(node["message"].Value);
                            }
                            else if(node["status"].Value == "12")
                            {
                                PopupCanvas.Instance.ShowAlertPopUp(node["message"].Value, false);
                                Debug.Log(node["message"].Value);
                            }
                            LoadingCanvas.Instance.HideLoadingPopUp();
                            _web.Close();
                        })
                        .SetOnFailureDelegate((_web, _response) =>
                        {
                            LoadingCanvas.Instance.HideLoadingPopUp();
                            // The failure text is matched against a fixed phrase to choose between
                            // the internet alert and the server alert.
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
                        })
                        .Connect(false);
        // OnRetryInternetConnection looks for this stored key in the retry text.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }

    void OnRetryInternetConnection(string _str)
    {
        Debug.Log("String: " + _str);
        // Only retry text that contains the stored API key re-sends the login, using whatever the
        // fields hold at that moment.
        if (_str.Contains(Database.Instance.GetString(Database.Key.API)))
        {
            LoginAPIcall();
        }
    }
}
