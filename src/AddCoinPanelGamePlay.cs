/*
 * Closes the in-game add-coin panel by firing its close animation trigger and switching back to
 * the gameplay panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddCoinPanelGamePlay : MonoBehaviour
{
    public void CloseOnclick(string _panelName)
    {
        GetComponent<Animator>().SetTrigger("TCloseAddCoin");
        StartCoroutine(UiController.instance.ActiveSpecificPage("GamePlayPanel"));
    }
}
