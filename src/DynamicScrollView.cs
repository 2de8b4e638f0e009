using UnityEngine;

/// <summary>
/// A scrolling list: each item is a copy of the prefab under the content.
/// </summary>
public class DynamicScrollView : MonoBehaviour
{
    public GameObject goItemPrefab;
    public Transform content;

    public GameObject AddItem()
    {
        return Instantiate(goItemPrefab, content);
    }

    public void Clear()
    {
        foreach (Transform _child in content)
        {
            Destroy(_child.gameObject);
        }
    }
}
