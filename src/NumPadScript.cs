/*
 * Backs an on-screen number pad that builds a guess in GamePlay's input text. It sends the guess
 * through SocketController once it is at least three characters long. Enabling the pad reports
 * typing over the socket.
 */
using System.Collections.Generic;
using SimpleJSON;
using GWebUtility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NumPadScript : MonoBehaviour
{
    public AudioSource numpadAudioSource; 

    private void OnEnable() 
    {
        SocketController.Instance.Typing();
    }

    public void OnClickNumber(string no)
    {
        PlayNumpadAudio();
        GamePlay.Instance.ifUserInputTxt.text += no;
    }

    public void OnclickRandomNumber()
    {
        // Unity's int Range excludes its upper bound, so this yields 100 to 998. That is always
        // three digits, and it replaces the text rather than appending.
        int rndNumber = UnityEngine.Random.Range(100, 999);
        GamePlay.Instance.ifUserInputTxt.text = rndNumber.ToString();
    }

    public void DeleteString()
    {
        if (GamePlay.Instance.ifUserInputTxt.text.Length > 0)
        {
            GamePlay.Instance.ifUserInputTxt.text = GamePlay.Instance.ifUserInputTxt.text.Remove(GamePlay.Instance.ifUserInputTxt.text.Length - 1, 1);
        }
    }

    public void CloseButton()
    {
        AudioManager.Instance.ButtonTapSound();
        // Fewer than three characters, for example "42", shows an alert and keeps the pad open.
        // Otherwise the text is sent and the pad's parent is hidden.
        if(GamePlay.Instance.ifUserInputTxt.text.Length < 3)
        {
            PopupCanvas.Instance.ShowAlertPopUp("Please enter three number!", false);
        }
        else
        {
            string readyString = GamePlay.Instance.ifUserInputTxt.text;
            SocketController.Instance.Ready(readyString);
            transform.parent.gameObject.SetActive(false);
        }
    }
    private void PlayNumpadAudio()
    {
        // Key sounds play only when the stored sound setting is exactly "1".
        if (Database.Instance.GetString(Database.Key.SOUND) == "1")
        {
            numpadAudioSource.Play();
        }
    }

}
