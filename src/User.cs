/*
 * Animates and fills one opponent seat. Start slides the seat from the world origin to endPos, and
 * MoveCrown slides the crown from its current position to crownAnimationEndPos. Both slides use
 * one coroutine that advances once per frame. LoadImage fetches a picture through the Web builder
 * and sets it as the seat's sprite.
 */
using System.Collections;
using GWebUtility;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An opponent's seat at the table: name, status or revealed number, picture and crown. It slides
/// from the table's centre to its seat when it starts.
/// </summary>
public class User : MonoBehaviour
{
    public string sUserId;
    public Text txtName;
    public Text txtStatus;
    public Image imgUserImage;
    public GameObject goCrown;
    public Vector2 endPos, crownAnimationEndPos, coinEndPos;
    public Vector3 winningEffectPos;

    void Start()
    {
        // Vector3.zero is a world position, so the seat always starts at the world origin,
        // whatever position it was placed at.
        StartCoroutine(Slide(transform, Vector3.zero, endPos));
    }

    public void MoveCrown()
    {
        StartCoroutine(Slide(goCrown.transform, goCrown.transform.position, crownAnimationEndPos));
    }

    IEnumerator Slide(Transform _transform, Vector3 _startPos, Vector3 _endPos)
    {
        // t grows by each frame's deltaTime, so a slide lasts about one second whatever the
        // distance. On the last step t can pass 1, but Vector3.Lerp clamps it, so the object stops
        // exactly on the end point.
        float t = 0;
        while (t <= 1)
        {
            t += Time.deltaTime;
            _transform.position = Vector3.Lerp(_startPos, _endPos, t);
            yield return null;
        }
    }

    public void LoadImage(string _url)
    {
        // A null or empty URL is replaced with the configured placeholder image URL.
        if (string.IsNullOrEmpty(_url))
        {
            _url = Configuration.Instance.GetDummyImageUrl();
        }
        Web.Create()
                .SetUrl(_url, Web.RequestType.GET, Web.ResponseType.IMAGE)
                .SetReferenceImage(new Texture2D(1, 1))
                .SetCache()
                .SetOnSuccessDelegate((_web, _response) =>
                {
                    // The rectangle covers the whole downloaded texture, and the (0.5, 0.5) pivot
                    // centres the sprite on it.
                    imgUserImage.sprite = Sprite.Create(_response.GetImage(), new Rect(0, 0, _response.GetImage().width, _response.GetImage().height), new Vector2(0.5f, 0.5f));
                    _web.Close();
                })
                .SetOnFailureDelegate((_web, _response) =>
                {
                    GLog.Log(_response.GetText() + " image url: " + _url);
                    _web.Close();
                })
                .Connect(false);
    }
}
