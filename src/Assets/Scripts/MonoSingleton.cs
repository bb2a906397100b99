/*
 * Generic base for components that should exist once per type. Instance finds an existing T in the
 * scene or, after the first second of runtime, creates one on a new GameObject. Awake destroys
 * duplicates and keeps the survivor across scene loads. OnDestroy raises a flag that makes
 * Instance return null until another instance's Awake clears it. Static fields belong to each
 * closed generic type, so every T has its own instance and flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T instance;
    private static bool IsBeingDestroyed = false;

    public static T Instance
    {
        get
        {
            // Once the destroyed flag is set, callers get null instead of starting a scene search
            // or creating a new object.
            if (IsBeingDestroyed) {
                return null;
            }

            if (instance == null) {
				instance = FindObjectOfType(typeof(T)) as T;

                if (instance == null) {
                    Debug.LogWarning("MonoSingleton " + typeof(T) + " is being REMADE as it does not exist.");
                    Debug.LogWarning("Time.realtimeSinceStartup: " + Time.realtimeSinceStartup);
                    // Before one second of real time has passed, nothing is created and Instance
                    // returns null.
                    if (Time.realtimeSinceStartup > 1) {
                        instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                    } else {
                        Debug.LogWarning("MonoSingleton is not being REMADE because Time.realtimeSinceStartup is too low.");
                    }
                } 

                // A newly found or created singleton is moved to the world origin.
                if (instance && instance.transform) {
                    instance.transform.position = Vector3.zero;
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Initializes the data in the singleton so that its always available to other scripts.
    /// </summary>
    public virtual void Init() {}

    /// <summary>
    /// Keep instance alive between scence loads.
    /// </summary>
    protected void Awake()
    {
        // A second copy disables itself and destroys its GameObject, so the one already held in
        // instance stays the only one.
        if (instance != null && instance != this) {
           enabled = false;
           Destroy(gameObject);
           return;
        }

        DontDestroyOnLoad(this);
        Init();
        IsBeingDestroyed = false;
    }

    /// <summary>
    /// If this singleton gets destroyed, it is no longer exists.
    /// </summary>
    public virtual void OnDestroy() {
        // The flag is raised only when the destroyed object is the held instance or none is held,
        // so a destroyed duplicate does not disable Instance.
        if (instance == null || instance == this) {
            IsBeingDestroyed = true;
        }
        Debug.Log(gameObject.name + " got destroyed.");
    }
}
