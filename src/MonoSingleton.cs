using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    static T _instance;
    bool initialized;

    public static T instance
    {
        get
        {
            // A destroyed object reads as null, so after a scene load the new scene's object is found.
            if (_instance == null)
            {
                T[] found = FindObjectsOfType<T>(true);
                if (found.Length == 0)
                {
                    return null;
                }
                _instance = found[0];
                _instance.RunInit();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = (T)this;
        RunInit();
    }

    void RunInit()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        Init();
    }

    public virtual void Init()
    {
    }
}
