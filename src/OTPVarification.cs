/*
 * Runs a one-time-code check screen. When shown, it clears the code field. It then POSTs the
 * stored email with the typed code, and on a status "1" reply it saves the returned profile fields
 * and loads the game selection scene. The three navigation buttons each play a tap sound, fire the
 * close animation trigger and hand a page name to the UI controller's page coroutine. While
 * enabled, the screen listens to the popup's retry event. It resends the request only when the
 * retry string contains the API key that the request saved to the database.
 */
using GWebUtility;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OTPVarification : MonoBehaviour
{
    public InputField ifOTPField = null;

    public void OnEnable()
    {
        ResetInputField();
        // Paired with the removal in OnDisable, so a disabled screen no longer resends on retry.
        PopupCanvas.Instance.OnRetryInternet += OnRetryInternetConnection;
    }

    public void OnDisable()
    {
        PopupCanvas.Instance.OnRetryInternet -= OnRetryInternetConnection;
    }

    public void ResetInputField()
    {
        ifOTPField.text = string.Empty;
    }

    public void SignUp()
    {
        AudioManager.Instance.ButtonTapSound();
        gameObject.GetComponent<Animator>().SetTrigger("tLoginScreenClose");
        StartCoroutine(UiController.instance.ActiveSpecificPage("SignUpScreen"));
    }
    public void OpenSplashPage()
    {
        AudioManager.Instance.ButtonTapSound();
        gameObject.GetComponent<Animator>().SetTrigger("tLoginScreenClose");
        StartCoroutine(UiController.instance.ActiveSpecificPage("SplashScreen"));
    }

    public void ForgotPasswordOnclick()
    {
        AudioManager.Instance.ButtonTapSound();
        gameObject.GetComponent<Animator>().SetTrigger("tLoginScreenClose");
        StartCoroutine(UiController.instance.ActiveSpecificPage("ForgotPassword"));
    }

    public void OTPVerification()
    {
        AudioManager.Instance.ButtonTapSound();
        OTPVerificationAPIcall();
    }

    private void OTPVerificationAPIcall()
    {
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        // The request is built as a chain: form fields are the saved email and the typed code, the
        // callbacks run when the reply arrives, and Connect(false) starts it.
        Web.Create()
        .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.OTP_VERIFICATION), Web.RequestType.POST, Web.ResponseType.TEXT)
        .AddField(Constant.EMAIL, Database.Instance.GetString(Database.Key.EMAIL))
        .AddField(Constant.OTP, ifOTPField.text)
        .SetOnSuccessDelegate((Web _web, Response _response) =>
        {
            JSONNode jsonData = JSON.Parse(_response.GetText());
            // Status is compared as a string: "1" succeeds, "0" and "12" show the server message,
            // and any other value shows nothing but still hides the loader below.
            if (jsonData["status"].Value == "1")
            {
                Debug.Log("OTP Verified");

                PopupCanvas.Instance.HideAlertPopUp();
                // Unity loads the scene on the next frame, so the saves below still finish inside
                // this callback.
                SceneManager.LoadScene("GameSelection");
                Database.Instance.PutString(Database.Key.ACCESS_TOKEN, jsonData["result"]["access_token"].Value);
                Database.Instance.PutString(Database.Key.EMAIL, jsonData["result"]["email"].Value);
                Database.Instance.PutString(Database.Key.PLAYER_ID, jsonData["result"]["player_id"].Value);
                Database.Instance.PutString(Database.Key.GAME_COIN, jsonData["result"]["wallet_money"].Value);
                Database.Instance.PutString(Database.Key.NAME, jsonData["result"]["name"].Value);
                Database.Instance.PutString(Database.Key.MOBILE_NUMBER, jsonData["result"]["mobile_no"].Value);
                Database.Instance.PutString(Database.Key.XP_LEVEL, jsonData["result"]["xp_level"].Value);
                Database.Instance.PutString(Database.Key.XP_POINT, jsonData["result"]["xp_point"].Value);

                Database.Instance.PutString(Database.Key.USER_ID, jsonData["result"]["id"].Value);  //Save User Id
                // An empty image field falls back to the configured dummy image URL, so a stored
                // image value is never empty.
                if (jsonData["result"]["image"].Value == string.Empty)
                {
                    Database.Instance.PutString(Database.Key.IMAGE, Configuration.Instance.GetDummyImageUrl());
                }
                else
                {
                    Database.Instance.PutString(Database.Key.IMAGE, jsonData["result"]["image"].Value);
                }
                Database.Instance.PutString(Database.Key.IS_LOGGEDIN, Constant.TRUE);
                Database.Instance.PutString(Database.Key.IS_FB_LOGGEDIN, Constant.FALSE);
            }
            else if (jsonData["status"].Value == "0")
            {
                PopupCanvas.Instance.ShowAlertPopUp(jsonData["message"].Value, false);
                Debug.Log(jsonData["message"].Value.ToString());
            }
            else if (jsonData["status"].Value == "12")
            {
                PopupCanvas.Instance.ShowAlertPopUp(jsonData["message"].Value, false);
                Debug.Log(jsonData["message"].Value.ToString());
            }
            LoadingCanvas.Instance.HideLoadingPopUp();
            _web.Close();
        })
        .SetOnFailureDelegate((Web _web, Response _response) =>
        {
            LoadingCanvas.Instance.HideLoadingPopUp();
            // Failures are told apart by a substring of the reply text; only the connectivity case
            // passes true to the alert.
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
        // This runs right after Connect returns, before either callback. It saves the current key
        // that OnRetryInternetConnection later looks for in the retry string.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }
    private void OnRetryInternetConnection(string _str)
    {
        Debug.Log("String: " + _str);
        // A retry string that does not contain the saved key is ignored, so this screen does not
        // resend on that retry.
        if (_str.Contains(Database.Instance.GetString(Database.Key.API)))
        {
            OTPVerificationAPIcall();
        }
    }
}
