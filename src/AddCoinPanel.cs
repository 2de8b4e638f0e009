/*
 * Closes the add-coin panel on Escape or its close button by playing the tap sound, firing the
 * close animation trigger and returning to the game selection panel; it can also open a web page.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddCoinPanel : MonoBehaviour
{


    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseOnclick();
        }
    }

    public void VisitWebSite()
    {
        Application.OpenURL("http://coinshop.example/");
    }

    public void CloseOnclick()
    {
        AudioManager.Instance.ButtonTapSound();
        GetComponent<Animator>().SetTrigger("TCloseAddCoin");
        // The switch runs as a coroutine on this component, so the target panel appears only after
        // UiController's short wait.
        StartCoroutine(UiController.instance.ActiveSpecificPage("GameSelectionPanel"));
    }
}
