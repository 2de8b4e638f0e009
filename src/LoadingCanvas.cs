using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overlay shown while a request or a page switch runs.
/// </summary>
public class LoadingCanvas : SingletonClass<LoadingCanvas>
{
    public GameObject goLoadingPanel;
    public Text txtLoading;

    public void ShowLoadingPopUp()
    {
        ShowLoadingPopUp(string.Empty);
    }

    public void ShowLoadingPopUp(string _text)
    {
        txtLoading.text = _text;
        goLoadingPanel.SetActive(true);
    }

    public void HideLoadingPopUp()
    {
        goLoadingPanel.SetActive(false);
    }
}
