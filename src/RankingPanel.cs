/*
 * Shows the leaderboard, fetching it each time the panel is enabled or a retry is raised. The
 * first row is the player's own entry, labelled "ME" and tinted green. Ranked players follow,
 * numbered from 1. Statuses "11" and "5" clear the login flag and return to MainMenu. Escape or
 * the close button plays the close animation and returns to the game selection page.
 */
using GWebUtility;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankingPanel : MonoBehaviour
{
    public DynamicScrollView leaderBoardDetailsScrollView = null;
    private LeaderboardDetails leaderboardElement;

    private void OnEnable()
    {
        // The request is sent before the retry handler is subscribed.
        GetLeaderboardAPICall();
        PopupCanvas.Instance.OnRetryInternet += OnRetryInternetConnection;
    }

    public void OnDisable()
    {
        PopupCanvas.Instance.OnRetryInternet -= OnRetryInternetConnection;
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        { 
            CloseOnclick();
        }
    }

    public void GetLeaderboardAPICall()
    {
        // Clearing first keeps repeated enables and retries from stacking duplicate rows; the
        // clear is skipped when no scroll view is assigned.
        if (leaderBoardDetailsScrollView)
        {
            leaderBoardDetailsScrollView.Clear();
        }
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        Web.Create()
        .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.LEADERBOARD), Web.RequestType.POST, Web.ResponseType.TEXT)
        .AddHeader(Constant.ACCESS_TOKEN, Database.Instance.GetString(Database.Key.ACCESS_TOKEN))
        .SetOnSuccessDelegate((Web _web, Response _response) =>
        {
            GLog.Log(_response.GetText());
            JSONNode jsonData = JSON.Parse(_response.GetText());
            if (jsonData["status"].Value == "1")
            {
                // The player's own record comes from userArr and always takes the first row.
                leaderboardElement = leaderBoardDetailsScrollView.AddItem().GetComponent<LeaderboardDetails>();
                leaderboardElement.SetData(jsonData["result"]["userArr"]["image"].Value, jsonData["result"]["userArr"]["wallet_money"].Value, jsonData["result"]["userArr"]["first_name"].Value + " " + jsonData["result"]["userArr"]["last_name"].Value, "ME");
                // Child 0's image is tinted green to mark the player's row.
                leaderboardElement.transform.GetChild(0).GetComponent<Image>().color = Color.green;
                // Rank labels come from array order. For example, three rankers become "1", "2",
                // "3", giving four rows with the "ME" row.
                for (int i = 0; i < jsonData["result"]["rankerArr"].Count; i++)
                {
                    leaderboardElement = leaderBoardDetailsScrollView.AddItem().GetComponent<LeaderboardDetails>();
                    leaderboardElement.SetData(jsonData["result"]["rankerArr"][i]["image"].Value, jsonData["result"]["rankerArr"][i]["wallet_money"].Value, jsonData["result"]["rankerArr"][i]["first_name"].Value + " " + jsonData["result"]["rankerArr"][i]["last_name"].Value, (i + 1).ToString());
                }
            }
            else if (jsonData["status"].Value == "11" || jsonData["status"].Value == "5")
            {
                // Statuses "11" and "5" are handled as an ended session: the login flag is set
                // false, MainMenu loads, and then the message is shown.
                Debug.Log(jsonData["message"].Value.ToString());
                Database.Instance.PutString(Database.Key.IS_LOGGEDIN, Constant.FALSE);
                SceneManager.LoadScene("MainMenu");
                PopupCanvas.Instance.ShowAlertPopUp(jsonData["message"].Value.ToString(), false);
            }

            LoadingCanvas.Instance.HideLoadingPopUp();
            _web.Close();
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
        // This saves the current API key right after sending, in the same way as the other request
        // panels.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
    }
    public void CloseOnclick()
    {
        AudioManager.Instance.ButtonTapSound();
        GetComponent<Animator>().SetTrigger("TCloseRanking");
        StartCoroutine(UiController.instance.ActiveSpecificPage("GameSelectionPanel"));
    }

    private void OnRetryInternetConnection(string _str)
    {
        Debug.Log("String: " + _str);
        // This handler does not check the retry string, so any retry raised while the panel is
        // enabled refetches the list.
        GetLeaderboardAPICall();
    }
}
