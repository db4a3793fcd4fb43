using UnityEngine;

/// <summary>
/// Scene singleton base for the menu components. Instance is the last instance that woke, or one
/// found in the scene when none has woken yet; null when the scene has none.
/// </summary>
public class YaSingleMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T sInstance;

    public static T Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<T>();
            }
            return sInstance;
        }
    }

    protected virtual void Awake()
    {
        sInstance = this as T;
    }
}
