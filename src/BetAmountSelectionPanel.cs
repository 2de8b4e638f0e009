/*
 * Panel where the player picks a bet amount for the chosen game. On enable it moves the game state
 * machine to the request state and posts the game id to the amount-list API, filling the amount
 * labels from the reply. A pick is checked against connectivity and the stored coin balance, then
 * stored, sent as a socket game request and followed by a swap to the gameplay panel. Escape or
 * the close button reloads the game selection scene and resets the state machine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GWebUtility;

public class BetAmountSelectionPanel : MonoBehaviour
{
    public List<Text> listAmountText;
    public GameObject goGamePlayPanel;
    private void OnEnable()
    {
        Debug.Log("CallAmountList");
        FSMCreateInstance<GameFSM>.Instance.Transit(State.TransitionState.GAME_REQUEST_STATE, null);
        AmountListAPICall();

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseGamePlayPanel();
        }
    }

    public void CloseGamePlayPanel()
    {
        AudioManager.Instance.ButtonTapSound();
        // Unity finishes LoadScene on the next frame, so the Transit call below still runs in this
        // one.
        SceneManager.LoadScene("GameSelection");
        FSMCreateInstance<GameFSM>.Instance.Transit(State.TransitionState.NONE, null);
    }

    void AmountListAPICall()
    {
        Debug.Log("GameId: " + Database.Instance.GetString(Database.Key.GAME_ID));

        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");

        // Builds a POST with the game id as a form field and the access token as a header; the two
        // callbacks below handle the reply.
        Web.Create()
          .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.AMOUNT_LIST), Web.RequestType.POST, Web.ResponseType.TEXT)
          .AddField(Constant.GAME_ID, Database.Instance.GetString(Database.Key.GAME_ID))
          .AddHeader(Constant.ACCESS_TOKEN, Database.Instance.GetString(Database.Key.ACCESS_TOKEN))
          .AddHeader("content-type", "application/x-www-form-urlencoded")

          .SetOnSuccessDelegate((_web, _response) =>
          {
              var JSON = SimpleJSON.JSONNode.Parse(_response.GetText());

              // On status "1" each label i takes result[i].amount, so the label count, not the
              // reply length, decides how many entries are read.
              if (JSON["status"].Value == "1")
              {
                  for (int i = 0; i < listAmountText.Count; i++)
                  {
                      listAmountText[i].text = JSON["result"][i]["amount"].Value;
                  }
              }
              else if (JSON["status"].Value == "11" || JSON["status"].Value == "5")
              {
                  Debug.Log(JSON["message"].Value);
                  Database.Instance.PutString(Database.Key.IS_LOGGEDIN, Constant.FALSE);
                  SceneManager.LoadScene("MainMenu");
                  PopupCanvas.Instance.ShowAlertPopUp(JSON["message"].Value, false);
              }
              // The loading popup is hidden for every status, including those not handled above.
              LoadingCanvas.Instance.HideLoadingPopUp();
              Debug.Log(_response.GetText());
              _web.Close();
          })
          .SetOnFailureDelegate((_web, _response) =>
          {
              LoadingCanvas.Instance.HideLoadingPopUp();
              // The failure text is searched for a connectivity phrase to choose between the
              // network alert and the server-not-found alert.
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

        // Written after Connect returns and outside both callbacks, so it is stored whatever the
        // request's outcome.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }

    public void BetAmountSelectButtonClick(int _buttonNumber)
    {
        Debug.Log(listAmountText[_buttonNumber].text);
        AudioManager.Instance.ButtonTapSound();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupCanvas.Instance.ShowAlertPopUp("Please check your internet connection!", true);
        }
        else if (int.Parse(listAmountText[_buttonNumber].text) > int.Parse(Database.Instance.GetString(Database.Key.GAME_COIN)))
        {
            PopupCanvas.Instance.ShowAlertPopUp("Insufficient Coin", false);
        }
        else
        {
            Debug.Log(listAmountText[_buttonNumber].text);
            Database.Instance.PutString(Database.Key.AMOUNT, listAmountText[_buttonNumber].text);
            Debug.Log("Amount: " + Database.Instance.GetString(Database.Key.AMOUNT));

            // The amount is already stored when the socket request is sent; the play count is
            // raised only on this success path.
            SocketController.Instance.GameRequest();
            goGamePlayPanel.SetActive(true);
            gameObject.SetActive(false);
            GameManager.Instance.iPlayCount++;
        }

    }
}
