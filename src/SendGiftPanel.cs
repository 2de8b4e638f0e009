/*
 * Sends coins to another player by id. On enable, it clears both fields. SendGift blocks the
 * player's own id and amounts that parse to 0 or less. It then POSTs id and amount with the access
 * token and a form-encoded content type header. Reply statuses are handled like the redeem
 * panel's, except that status "3" only names a missing player id or amount. A retry goes back
 * through SendGift, so the local checks run again before resending.
 */
using GWebUtility;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SendGiftPanel : MonoBehaviour
{
    public InputField ifPlayerId = null;
    public InputField ifAmount = null;

    void OnEnable()
    {
        ifPlayerId.text = string.Empty;
        ifAmount.text = string.Empty;
        PopupCanvas.Instance.OnRetryInternet += OnRetryInternetConnection;
    }

    public void OnDisable()
    {
        PopupCanvas.Instance.OnRetryInternet -= OnRetryInternetConnection;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the panel unless the popup is open, in which case it hides the popup
            // instead.
            if (gameObject.activeInHierarchy && !PopupCanvas.Instance.popUpCanvas.activeInHierarchy)
            {
                CloseOnclick();
            }
            else if (PopupCanvas.Instance.popUpCanvas.activeInHierarchy)
            {
                PopupCanvas.Instance.HideAlertPopUp();
            }
        }
    }

    public void CloseOnclick()
    {
        AudioManager.Instance.ButtonTapSound();
        GetComponent<Animator>().SetTrigger("TSendGift");
        StartCoroutine(UiController.instance.ActiveSpecificPage("GameSelectionPanel"));
    }

    public void SendGift()
    {
        int iAmount;
        // This is an exact, case-sensitive string match against the saved player id.
        if (ifPlayerId.text == Database.Instance.GetString(Database.Key.PLAYER_ID))
        {
            PopupCanvas.Instance.ShowAlertPopUp("Cant send gift to yourself", false);
        }
        else if (int.TryParse(ifAmount.text, out iAmount) && iAmount <= 0)
        {
            PopupCanvas.Instance.ShowAlertPopUp("You can send minimum 1 Coin", false);
        }
        else
        {
            SendGiftAPICall();
        }
    }

    private void SendGiftAPICall()
    {
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        Debug.Log("Player_Id " + ifPlayerId.text + " Amount : "+ifAmount.text);
        Web.Create()
        .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.SEND_GIFT), Web.RequestType.POST, Web.ResponseType.TEXT)
        .AddField(Constant.PLAYER_ID, ifPlayerId.text)
        .AddField(Constant.AMOUNT, ifAmount.text)
        .AddHeader(Constant.ACCESS_TOKEN, Database.Instance.GetString(Database.Key.ACCESS_TOKEN))
        .AddHeader("content-type", "application/x-www-form-urlencoded")
        .SetOnSuccessDelegate((Web _web, Response _response) =>
        {
            GLog.Log(_response.GetText());
            JSONNode jsonData = JSON.Parse(_response.GetText());
            if (jsonData["status"].Value == "1")
            {
                PopupCanvas.Instance.ShowAlertPopUp("Sent Successfully", false);
                CloseOnclick();
            }
            else if (jsonData["status"].Value == "11" || jsonData["status"].Value == "5")
            {
                Debug.Log(jsonData["message"].Value.ToString());
                Database.Instance.PutString(Database.Key.IS_LOGGEDIN, Constant.FALSE);
                SceneManager.LoadScene("MainMenu");
                PopupCanvas.Instance.ShowAlertPopUp(jsonData["message"].Value.ToString(), false);
            }
            else if (jsonData["status"].Value == "3")
            {
                // For status "3", a missing player id is reported before a missing amount. If both
                // are filled, no alert appears, but the loader is still hidden.
                if (ifPlayerId.text == string.Empty)
                {
                    PopupCanvas.Instance.ShowAlertPopUp("Please enter player id", false);
                }
                else if (ifAmount.text == string.Empty)
                {
                    PopupCanvas.Instance.ShowAlertPopUp("Please enter amount", false);
                }
            }
            else
            {
                PopupCanvas.Instance.ShowAlertPopUp(jsonData["message"].Value.ToString(), false);
            }
            _web.Close();
            LoadingCanvas.Instance.HideLoadingPopUp();
        })
        .SetOnFailureDelegate((Web _web, Response _response) =>
        {
            LoadingCanvas.Instance.HideLoadingPopUp();
            if (_response.GetText().Contains("check the connectivity"))
            {
                // Only this panel turns the retry button on itself before showing the connectivity
                // alert.
                PopupCanvas.Instance.retryButton.SetActive(true);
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
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }

    private void OnRetryInternetConnection(string _str)
    {
        Debug.Log("String: " + _str);
        // Retrying through SendGift re-reads both fields and re-applies the self-gift and amount
        // checks.
        SendGift();
    }
}
