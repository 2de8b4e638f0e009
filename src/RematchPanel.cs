/*
 * Handles the rematch prompt after a round. When shown, it stops game audio and hides the spin
 * number and winning popups. Yes accepts through the socket only when the shown coins cover the
 * saved stake; otherwise it alerts and leaves the game. No declines and shows wins, losses and the
 * net coin change since the game started.
 */
using UnityEngine;

public class RematchPanel : MonoBehaviour
{

    private void OnEnable()
    {
        GameManager.Instance.StopAudio();
        if (GameManager.Instance.goSpinNumber.activeInHierarchy)
        {
            GameManager.Instance.goSpinNumber.SetActive(false);
        }
        if (GameManager.Instance.goWinningPopup.activeInHierarchy)
        {
            GameManager.Instance.goWinningPopup.SetActive(false);
        }
    }

    public void YesButtonClicked()
    {
        Debug.Log("Amount: "+ Database.Instance.GetString(Database.Key.AMOUNT));
        Debug.Log("GameCoin: " + Database.Instance.GetString(Database.Key.GAME_COIN));
        // Both strings must parse as integers or int.Parse throws; shown coins equal to the stored
        // amount are enough, as for the first stake.
        if (int.Parse(Database.Instance.GetString(Database.Key.AMOUNT)) <= int.Parse(GamePlay.Instance.txtCoin.text))
        {
            Debug.Log("If");
            AudioManager.Instance.ButtonTapSound();
            SocketController.Instance.AcceptRematch();
            // Both buttons fire the same "tWaitingPanel" trigger and hide the rematch popup.
            this.GetComponent<Animator>().SetTrigger("tWaitingPanel");
            GameManager.Instance.goRematchPopup.SetActive(false);
            GameManager.Instance.Rematch();
        }
        else
        {
            Debug.Log("Else");
            PopupCanvas.Instance.ShowAlertPopUp("Insufficient Balance", false);
            // On too small a balance, the rematch is not sent through the socket before leaving.
            GameManager.Instance.LeaveButton();
        }
    }

    public void NoButtonClicked()
    {
        AudioManager.Instance.ButtonTapSound();
        SocketController.Instance.DeclineRematch();

        // Net change is the shown coins minus the coins at game start. For example, 450 shown and
        // 500 at start gives -50 and "You Lose 50 coin".
        int iCoinDifference = int.Parse(GamePlay.Instance.txtCoin.text) - GameManager.Instance.iGameStartCoin;
        Debug.Log("Coin Difference: " + iCoinDifference);
        // Losses are plays minus wins. For example, 5 plays and 3 wins reads "3 Win    2 Lose".
        string result = GameManager.Instance.iWinCount + " Win    " + (GameManager.Instance.iPlayCount - GameManager.Instance.iWinCount) + " Lose \n";
        // A zero difference takes the win branch and reads "You Win 0 coin".
        if (iCoinDifference < 0)
        {
            Debug.Log("Lose " + Mathf.Abs(iCoinDifference) + " coin(s)");
            result += "You Lose " + Mathf.Abs(iCoinDifference) + " coin";
            PopupCanvas.Instance.ShowInformationPopup(result);
        }
        else
        {
            result += "You Win " + Mathf.Abs(iCoinDifference) + " coin";
            Debug.Log("Win " + Mathf.Abs(iCoinDifference) + " coin(s)");
            PopupCanvas.Instance.ShowInformationPopup(result);
        }
        this.GetComponent<Animator>().SetTrigger("tWaitingPanel");
        GameManager.Instance.goRematchPopup.SetActive(false);
    }
}
