/*
 * Displays one notification row's id and message in two UI labels.
 */
using GWebUtility;
using UnityEngine;
using UnityEngine.UI;

public class NotificationDetails : MonoBehaviour
{
    public Text txtId;
    public Text txtDetails;

    public void SetData(string id, string details)
    {
        txtId.text = id;
        txtDetails.text = details;
    }
}
