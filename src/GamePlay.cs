/*
 * Hooks GamePlay's handlers to the Server's events in Awake, so server must be assigned before the
 * object wakes. Each handler reads the event's JSON payload with SimpleJSON and turns it into
 * calls on GameManager.Instance or PopupCanvas.Instance. Most failure events share one alert. A
 * failed game start instead shows the server's own message and leaves the table. The coin text is
 * loaded from the database each time the panel is enabled and is lowered locally by the stake at
 * the first round's start.
 */
using System.Globalization;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-play panel: the player's number, crown and coins. It handles every event of the game
/// socket by the round's step in GameManager, from the moment the scene wakes.
/// </summary>
public class GamePlay : MonoBehaviour
{
    public static GamePlay Instance;
    public Server server;
    public InputField ifUserInputTxt;
    public GameObject goMainUserCrown;
    public Text txtCoin;

    void Awake()
    {
        // Subscriptions are made once per object in Awake, not on each enable, so re-enabling the
        // panel does not add duplicate handlers.
        Instance = this;
        server.OnConnectionSuccess += () => Debug.Log("Connected to the game socket");
        server.OnConnectionFailure += ShowFailure;
        server.OnJoinRoomSuccess += OnJoinRoom;
        server.OnJoinRoomFailure += ShowFailure;
        server.OnEnterUserSuccess += OnEnterUser;
        server.OnEnterUserFailure += ShowFailure;
        server.OnGameStartSuccess += OnGameStart;
        server.OnGameStartFailure += OnGameStartFailure;
        server.OnTypingSuccess += (_data) => GameManager.Instance.Status(UserId(_data), "Typing...");
        server.OnTypingFailure += ShowFailure;
        server.OnReadySuccess += (_data) => GameManager.Instance.Status(UserId(_data), "Ready");
        server.OnReadyFailure += ShowFailure;
        server.OnLeaveSuccess += (_data) => GameManager.Instance.LeaveUser(UserId(_data));
        server.OnLeaveFailure += ShowFailure;
        server.OnGameResultSuccess += OnGameResult;
        server.OnGameResultFailure += ShowFailure;
        server.OnRematchRequestSuccess += OnRematchRequest;
        server.OnRematchRequestFailure += ShowFailure;
        server.OnRematchAcceptedSuccess += () => Debug.Log("Rematch accepted");
        server.OnRematchAcceptedFailure += ShowFailure;
        server.OnRematchDeclineSuccess += () => Debug.Log("Rematch declined");
        server.OnRematchDeclineFailure += ShowFailure;
    }

    void OnEnable()
    {
        txtCoin.text = Database.Instance.GetString(Database.Key.GAME_COIN);
        // GAME_COIN must hold an integer string here, because int.Parse throws otherwise. The
        // parsed value becomes the round's starting coin count in GameManager.
        GameManager.Instance.iGameStartCoin = int.Parse(txtCoin.text);
    }

    void OnJoinRoom(string _data)
    {
        GameManager.Instance.goWaitingPanel.SetActive(true);
        // The "wait" field is parsed in invariant culture and passed on as a float.
        GameManager.Instance.WaitingForOpponentTimer(float.Parse(JSON.Parse(_data)["wait"].Value, CultureInfo.InvariantCulture));
    }

    void OnEnterUser(string _data)
    {
        JSONNode node = JSON.Parse(_data);
        // The local player's own entry is skipped, so only other players are added to the table.
        if (node["user_id"].Value != Database.Instance.GetString(Database.Key.USER_ID))
        {
            GameManager.Instance.EnterUser(node["user_id"].Value, node["name"].Value, node["image"].Value);
        }
    }

    /// <summary>
    /// The server takes the stake as the round starts: here for the first round, and in
    /// GameManager.Rematch for the rounds after it.
    /// </summary>
    void OnGameStart()
    {
        if (GameManager.Instance.iPlayCount == 1)
        {
            // Only the first round's stake is taken here. For example, with coin text 500 and
            // AMOUNT 50, the text becomes 450.
            txtCoin.text = (int.Parse(txtCoin.text) - int.Parse(Database.Instance.GetString(Database.Key.AMOUNT))).ToString();
        }
        GameManager.Instance.CloseWaitingPanel();
        StartCoroutine(GameManager.Instance.TypingTimer());
    }

    void OnGameStartFailure(string _data)
    {
        PopupCanvas.Instance.ShowAlertPopUp(JSON.Parse(_data)["message"].Value, false);
        // The server's message is shown, then the player leaves through GameManager.LeaveButton.
        GameManager.Instance.LeaveButton();
    }

    void OnGameResult(string _data)
    {
        JSONNode node = JSON.Parse(_data);
        string sWinningNumber = node["winning_number"].Value;
        GameManager.Instance.DisableTypingTimer();
        // Every player's number is revealed. A win is counted only when the entry is the local
        // player's and its number equals the winning number.
        for (int i = 0; i < node["players"].Count; i++)
        {
            JSONNode player = node["players"][i];
            GameManager.Instance.ReavelNumber(player["number"].Value, player["user_id"].Value, player["winning_amount"].Value);
            if (player["user_id"].Value == Database.Instance.GetString(Database.Key.USER_ID) && player["number"].Value == sWinningNumber)
            {
                GameManager.Instance.iWinCount++;
            }
        }
        // After the loop: ReavelNumber puts the number that the server gave the player into its field.
        GameManager.Instance.GameResult(sWinningNumber);
    }

    void OnRematchRequest(string _data)
    {
        // The rematch popup shows the server's message as its text.
        GameManager.Instance.txtRematchText.text = JSON.Parse(_data)["message"].Value;
        GameManager.Instance.goRematchPopup.SetActive(true);
    }

    void ShowFailure()
    {
        PopupCanvas.Instance.ShowAlertPopUp("Could not reach the game server!", false);
    }

    string UserId(string _data)
    {
        // Reads only user_id, for the typing, ready and leave events.
        return JSON.Parse(_data)["user_id"].Value;
    }
}
