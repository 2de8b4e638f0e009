/*
 * Handles a tap on one avatar in a list: saves its id and type to Database, shows its sprite as
 * the user image and marks it as selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class Avtar : MonoBehaviour
{
    public string sType;
    public string sId;
    public string sImageUrl;
    public Image imgAvtarImage;
    public GameObject goSelectedImage;


    public void ButtonClick()
    {
        Database.Instance.PutString(Database.Key.AVATAR_ID, sId);
        Database.Instance.PutString(Database.Key.AVATAR_TYPE, sType);
        GameSelectionPanel.instance.imgUserImage.sprite = imgAvtarImage.sprite;
        goSelectedImage.SetActive(true);

        // Clears the selection mark on each sibling whose id differs, so every sibling under this
        // parent must carry an Avtar component.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            Avtar _data = transform.parent.GetChild(i).GetComponent<Avtar>();
            if (_data.sId != sId)
            {
                _data.goSelectedImage.SetActive(false);
            }
        }
    }
}
