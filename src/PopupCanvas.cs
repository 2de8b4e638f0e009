/*
 * Keeps one scene-persistent popup controller that opens and closes several canvases: an alert or
 * information popup sharing one canvas and text, a quit confirmation, and a money-received notice.
 * Alert and quit paths set bIsPopupActive, and hiding or QuitNo clears it. Retry clicks raise
 * OnRetryInternet with the configured API key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupCanvas : MonoBehaviour
{
    public Text txtPopUp;
    public Text txtMoneyReceivedPopUp;
    public GameObject imgWarning;
    public GameObject popUpCanvas;
    public GameObject quitPopupCanvas;
    public GameObject moneyRecivedPopupCanvas;
    public GameObject gameSelectionPanel;
    public bool bIsPopupActive;
    public GameObject retryButton;

    public event Action<string> OnRetryInternet;

    public static PopupCanvas Instance;

    public void Awake()
    {
        // Each Awake overwrites Instance, so the most recently awakened object wins.
        Instance = this;
        DontDestroyOnLoad(this);
    }

    public void OnEnable()
    {
    }

    public void ShowAlertPopUp(string _popUpTxt, bool _isShowRetryButton)
    {
        imgWarning.SetActive(true);
        retryButton.SetActive(_isShowRetryButton);
        bIsPopupActive = true;
        popUpCanvas.SetActive(true);
        txtPopUp.text = _popUpTxt;
    }

    /// <summary>
    /// Reuses the alert's canvas and text without touching retryButton or bIsPopupActive, so the
    /// retry button stays as the last alert left it.
    /// </summary>
    public void ShowInformationPopup(string _popUpTxt)
    {
        imgWarning.SetActive(false);
        popUpCanvas.SetActive(true);
        txtPopUp.text = _popUpTxt;
    }
    /// <summary>
    /// Also closes information popups, since both use popUpCanvas.
    /// </summary>
    public void HideAlertPopUp()
    {
        bIsPopupActive = false;
        popUpCanvas.SetActive(false);
    }

    public void ShowQuitPopUp()
    {
        bIsPopupActive = true;
        quitPopupCanvas.SetActive(true);
        Debug.Log("The status of QuitpopupCanvas............" + PopupCanvas.Instance.quitPopupCanvas.activeInHierarchy);
    }


    public void ShowMoneyRecivedPopup(string txt)
    {
        txtMoneyReceivedPopUp.text = txt;
        moneyRecivedPopupCanvas.SetActive(true);
    }

    public void HideMoneyRecivedPopup()
    {
        // The balance refresh is skipped when no GameSelectionPanel instance exists.
        if (GameSelectionPanel.instance != null)
        {
            GameSelectionPanel.instance.CurrentBalenceAPICall();
        }
        moneyRecivedPopupCanvas.SetActive(false);
    }

    #region ClickMethods
    public void QuitNo()
    {
        AudioManager.Instance.ButtonTapSound();
        bIsPopupActive = false;
        quitPopupCanvas.SetActive(false);
    }

    public void QuitYes()
    {
        AudioManager.Instance.ButtonTapSound();
        Application.Quit();
    }

    public void RetryButtonClick()
    {
        if (OnRetryInternet != null)
        {
            OnRetryInternet(Configuration.Instance.sConfigurationApiKey);
        }
    }
    #endregion
}
