/*
 * Loads the player's notification list into a dynamic scroll view whenever the panel is enabled.
 * It clears earlier rows first, so the list is not duplicated. A successful reply hides the unread
 * badge on GameSelectionPanel and adds one NotificationDetails row per result entry, while
 * statuses "11" and "5" sign the player out and return to MainMenu. The popup's retry event is
 * handled only while the panel is enabled.
 */
using GWebUtility;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class NotificationPanel : MonoBehaviour
{
    public DynamicScrollView notificationScrollView;
    /// <summary>
    /// Holds only the most recently added row, because each loop pass overwrites it.
    /// </summary>
    NotificationDetails notificationElement;

    void OnEnable()
    {
        if(notificationScrollView != null)
        {
            // Clearing before the fetch keeps a reopened panel from showing each notification
            // twice.
            notificationScrollView.Clear();
        }
        GetNotificationAPICall();
        PopupCanvas.Instance.OnRetryInternet +=  OnRetryInternetConnection;
    }

    public void OnDisable()
    {
        PopupCanvas.Instance.OnRetryInternet -=  OnRetryInternetConnection;
    }    
    
    void GetNotificationAPICall()
    {
        Debug.Log("GameId: " + Database.Instance.GetString(Database.Key.GAME_ID));
        LoadingCanvas.Instance.ShowLoadingPopUp("Loading...");
        Web.Create()
                        .SetUrl(Configuration.Instance.GetApi(Configuration.ApiKey.NOTIFICATION_LIST),
                                Web.RequestType.POST,
                                Web.ResponseType.TEXT)
                        .AddHeader(Constant.ACCESS_TOKEN, Database.Instance.GetString(Database.Key.ACCESS_TOKEN))
                        .AddHeader("content-type", "application/x-www-form-urlencoded")
                        .SetOnSuccessDelegate((_web, _response) =>
                        {
                            JSONNode node = JSONNode.Parse(_response.GetText());
                            if (node["status"].Value == "1")
                            {
                                Debug.Log(_response.GetText());
                                // The badge is hidden as soon as the list loads, before any rows
                                // are added. This relies on GameSelectionPanel.instance being set.
                                GameSelectionPanel.instance.txtUnreadNotificationCount.transform.parent.gameObject.SetActive(false);
                                // Rows are added in the order the server returns them. An empty
                                // result leaves the list empty.
                                for (int i = 0; i < node["result"].Count; i++)
                                {
                                    notificationElement = notificationScrollView.AddItem().GetComponent<NotificationDetails>();
                                    notificationElement.SetData(node["result"][i]["id"].Value, node["result"][i]["message"].Value);
                                }
                            }
                            else if (node["status"].Value == "11" || node["status"].Value == "5")
                            {
                                Debug.Log(node["message"].Value);
                                // Clears the logged-in flag before switching to MainMenu, as
                                // GameSelectionPanel does for the same statuses.
                                Database.Instance.PutString(Database.Key.IS_LOGGEDIN, Constant.FALSE);
                                SceneManager.LoadScene("MainMenu");
                                PopupCanvas.Instance.ShowAlertPopUp(node["message"].Value, false);
                            }
                            LoadingCanvas.Instance.HideLoadingPopUp();
                            _web.Close();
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
                            Debug.Log(_response.GetText());
                            _web.Close();
                        })
                        .Connect(false);
        // Stores the configured API key, like the other web calls.
        Database.Instance.PutString(Database.Key.API, Configuration.Instance.sConfigurationApiKey);
        
    }
    /// <summary>
    /// Re-fetches on any popup retry while this panel is enabled, clearing the old rows first as
    /// OnEnable does.
    /// </summary>
    void OnRetryInternetConnection(string _str)
    {
        Debug.Log("String: " + _str);
        notificationScrollView.Clear();
        GetNotificationAPICall();
    }  
}
