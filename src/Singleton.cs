/*
 * Generic base that gives a MonoBehaviour type T a static Instance. Each read of Instance searches
 * the loaded objects for a T and returns it. Only when none is found does it create a GameObject
 * named after the type, add T to it and keep it across scene loads. Awake records the component as
 * the instance, and OnDestroy clears it.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static readonly object _lock = new object();
    private static T _instance;

    public static T Instance
    {
        get
        {
            lock (_lock)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    GameObject singleton = new GameObject("Singleton_" + typeof(T).Name);
                    _instance = singleton.AddComponent<T>();

                    DontDestroyOnLoad(singleton);
                }
                return _instance;
            }
        }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        _instance = null;
    }
}
