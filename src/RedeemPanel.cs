/*
 * Sends a coin redemption request. On enable, it clears the amount and details fields and fills
 * name, player id and mobile number from the database. Redeem checks the amount locally and then
 * POSTs amount, player id, selected provider text, mobile number and details with the access token
 * header. The reply status picks the outcome: "1" shows success and closes the panel, "11" or "5"
 * logs out to MainMenu, "3" names the first empty field, and any other status shows the server
 * message.
 */
using GWebUtility;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RedeemPanel : MonoBehaviour
{
    public InputField ifRedeemAmount = null;
    public Text txtName = null;
    public Text txtPlayerId = null;
    public Text txtMobileNumber = null;
    public Dropdown mobileBankingProvider = null;
    public InputField ifDetails = null;
    public GameObject goUpdateMobilenumberPanel = null;

    void OnEnable()
    {
        ifRedeemAmount.text = string.Empty;
        ifDetails.text = string.Empty;
        txtName.text = Database.Instance.GetString(Database.Key.NAME);
        txtPlayerId.text = Database.Instance.GetString(Database.Key.PLAYER_ID);
        txtMobileNumber.text = Database.Instance.GetString(Database.Key.MOBILE_NUMBER);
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
            // Escape closes the panel only when neither the mobile number panel nor the popup is
            // open. With the popup open, it hides the popup instead. With only the mobile number
            // panel open, it does nothing here.
            if (gameObject.activeInHierarchy && !goUpdateMobilenumberPanel.activeInHierarchy && !PopupCanvas.Instance.popUpCanvas.activeInHierarchy)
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
        GetComponent<Animator>().SetTrigger("TCloseRedeem");
        StartCoroutine(UiController.instance.ActiveSpecificPage("GameSelectionPanel"));
    }

    public void Redeem()
    {
        int iAmount;
        // Only text that parses to 0 or less is stopped here, for example "0" or "-5". Empty or
        // non-numeric text fails TryParse and is sent on to the server.
        if (int.TryParse(ifRedeemAmount.text, out iAmount) && iAmount <= 0)
        {
            PopupCanvas.Instance.ShowAlertPopUp("You can redeem minimum 1 Coin", false);
        }
        else
        {
            RedeemAPICall();
        }
    }

    private void RedeemAPICall()
    {
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        // The provider is sent as the text of the selected dropdown option, not its index.
        Debug.Log("DropDown :"+mobileBankingProvider.options[mobileBankingProvider.value].text);
        // Player id and mobile number are read from the display texts filled in OnEnable, not from
        // the database at send time.
        Web.Create()
        .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.REDEEM), Web.RequestType.POST, Web.ResponseType.TEXT)
        .AddField(Constant.AMOUNT, ifRedeemAmount.text)
        .AddField(Constant.PLAYER_ID, txtPlayerId.text)
        .AddField(Constant.MOBILE_BANKING, mobileBankingProvider.options[mobileBankingProvider.value].text)
        .AddField(Constant.MOBILE_NUMBER, txtMobileNumber.text)
        .AddField(Constant.DETAILS, ifDetails.text)
        .AddHeader(Constant.ACCESS_TOKEN, Database.Instance.GetString(Database.Key.ACCESS_TOKEN))
        .SetOnSuccessDelegate((Web _web, Response _response) =>
        {
            GLog.Log(_response.GetText());
            JSONNode jsonData = JSON.Parse(_response.GetText());
            if (jsonData["status"].Value == "1")
            {
                PopupCanvas.Instance.ShowAlertPopUp("Redeem Request Sent Successfully", false);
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
                // For status "3", the fields are checked in the order amount, mobile number,
                // provider. The first empty one picks the message; if none is empty, a general
                // "All fields are required" is shown.
                if (ifRedeemAmount.text == string.Empty)
                {
                    PopupCanvas.Instance.ShowAlertPopUp("Please enter amount", false);
                }
                else if (txtMobileNumber.text == string.Empty)
                {
                    PopupCanvas.Instance.ShowAlertPopUp("Please enter mobile number", false);
                }
                else if (mobileBankingProvider.options[mobileBankingProvider.value].text == string.Empty)
                {
                    PopupCanvas.Instance.ShowAlertPopUp("Please select mobile banking", false);
                }
                else
                {
                    PopupCanvas.Instance.ShowAlertPopUp("All fields are required", false);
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
        // The saved key is the same one the other panels save after sending.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }

    public void EditMobileNumberButtonClick()
    {
        AudioManager.Instance.ButtonTapSound();
        // While this panel is active, Escape in Update no longer closes the redeem panel.
        goUpdateMobilenumberPanel.SetActive(true);
    }

    private void OnRetryInternetConnection(string _str)
    {
        Debug.Log("String: " + _str);
        // A retry calls the API directly, skipping Redeem's amount check.
        RedeemAPICall();
    }
}
