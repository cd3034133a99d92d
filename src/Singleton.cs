using UnityEngine;

/// <summary>
/// Base of every manager: Instance is looked up once among the live objects, inactive ones included,
/// and kept while it lives.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>(true);
            return _instance;
        }
    }
}
