/*
 * Screen switcher for panels that are direct children of this object, keyed by child name. Awake
 * publishes the instance, Start indexes the children and shows the first panel, and
 * ActiveSpecificPage shows a loading popup, records the visible panel as previous, waits 0.45 s,
 * hides every child and activates the requested one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UiController : MonoBehaviour
{
    public string sPreviousPage;
    public static UiController instance;
    Dictionary<string, GameObject> dictUiPanel = new Dictionary<string, GameObject>();
    public string sFirstPanel;
    // Use this for initialization

    void Awake()
    {
        instance = this;
    }

    void Start()
    {

        foreach (Transform _child in transform)
        {
            // Dictionary.Add throws on a duplicate name, so child panel names must be unique.
            dictUiPanel.Add(_child.name, _child.gameObject);
        }

        StartCoroutine(ActiveSpecificPage(sFirstPanel));

    }

    public void DisableAllpage()
    {
        foreach (Transform _child in transform)
        {
            _child.gameObject.SetActive(false);
        }

    }

    public string GetCurrentVisiblePage()//Return the current visible panel 
    {
        string currentVisiblePage = string.Empty;

        foreach (KeyValuePair<string, GameObject> child in dictUiPanel)
        {
            // If several panels are active, the last one in enumeration order wins; if none is, an
            // empty string is returned.
            if (dictUiPanel[child.Key].activeSelf)
            {
                currentVisiblePage = child.Key;
            }
        }

        return currentVisiblePage;
    }

    public IEnumerator ActiveSpecificPage(string _pagename)
    {

        LoadingCanvas.Instance.ShowLoadingPopUp();
        sPreviousPage = GetCurrentVisiblePage();
        yield return new WaitForSeconds(0.45f);
        DisableAllpage();
        // A name that is not a key throws KeyNotFoundException, leaving every panel hidden and the
        // loading popup still shown.
        dictUiPanel[_pagename].gameObject.SetActive(true);
        LoadingCanvas.Instance.HideLoadingPopUp();
    }
}
