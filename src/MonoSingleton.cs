/*
 * Gives a Unity component type one shared instance. Instance returns the registered one, else
 * finds one in the loaded scenes, else creates a GameObject named after T under a "Boot" object
 * kept across scene loads. Scene-placed instances register themselves in Awake. DestroySelf calls
 * Dispose, clears the slot and destroys the object, so the next Instance read creates a new one.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T mInstance;

    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(T)) as T;
                if (mInstance == null)
                {
                    GameObject gameObject = new GameObject((typeof(T)).Name);
                    mInstance = gameObject.AddComponent<T>();

                    GameObject root = GameObject.Find("Boot");
                    if (root == null)
                    {
                        root = new GameObject("Boot");
                        DontDestroyOnLoad(root);
                    }

                    if (root != null)
                    {
                        gameObject.transform.parent = root.transform;
                    }
                }
            }
            
            return mInstance;
        }
    }

    /// <summary>
    /// Empty; calling Instance.Startup() only has the effect of finding or creating the instance.
    /// </summary>
    public void Startup() { }

    /// <summary>
    /// An instance placed in a scene registers itself on Awake. If another instance already holds
    /// the slot, this one is destroyed and runs no Init.
    /// </summary>
    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this as T;
        }
        else if (mInstance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Init();
    }

    protected virtual void Init() { }

    public void DestroySelf()
    {
        Dispose();
        mInstance = null;
        DestroyImmediate(gameObject);
    }

    public virtual void Dispose() { }
}
