using UnityEngine;

/// <summary>
/// Base of the components reached as T.Instance: the first live one is kept through scene loads, and
/// a later copy destroys itself.
/// </summary>
public class SingletonClass<T> : MonoBehaviour where T : SingletonClass<T>
{
    public static T Instance;

    protected void Awake()
    {
        if (Instance == null)
        {
            Instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
}
