using UnityEngine;

/// <summary>
/// A behaviour of which one instance lives at a time, on a game object of its own created on
/// first use. A persistent singleton is kept across scene loads.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    /// <summary>
    /// The instance, created if there is none.
    /// </summary>
    public static T Instance
    {
        get { return instance != null ? instance : Create(); }
    }

    /// <summary>
    /// The instance, or null if there is none.
    /// </summary>
    public static T InstanceWithoutCreate
    {
        get { return instance != null ? instance : null; }
    }

    protected virtual bool IsPersistent
    {
        get { return false; }
    }

    /// <summary>
    /// Creates the instance if there is none and returns it.
    /// </summary>
    public static T Create()
    {
        if (instance == null)
        {
            new GameObject(typeof(T).Name).AddComponent<T>();
        }
        return instance;
    }

    protected virtual void Awake()
    {
        instance = (T) this;

        if (IsPersistent)
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
