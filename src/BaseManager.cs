using UnityEngine;

/// <summary>
/// Singleton manager. Instance finds the manager in the scene or makes its own object, keeps it
/// across scenes and initializes it once.
/// </summary>
public class BaseManager<T> : MonoBehaviour where T : BaseManager<T>
{
    protected static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                DontDestroyOnLoad(_instance.gameObject);
                // Set before Initialize, so Initialize may use Instance.
                _instance.Initialize();
            }
            return _instance;
        }
    }

    protected virtual void Initialize()
    {
    }
}
