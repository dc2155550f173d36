/*
 * Lazily created object, kept across scene loads, that forwards Unity's Update, FixedUpdate and
 * LateUpdate calls to static events so plain subscribers can run per frame.
 */
using UnityEngine;

public class Updater : MonoBehaviour
{
    private static Updater _instance;

    public delegate void OnUpdate();

    public static event OnUpdate onUpdate;

    public delegate void OnFixedUpdate();

    public static event OnFixedUpdate onFixedUpdate;

    public delegate void OnLateUpdate();

    public static event OnLateUpdate onLateUpdate;


    public static Updater Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject updaterObject = new GameObject("Updater");
                // AddComponent runs Awake at once, which stores _instance, so the getter returns
                // the new component.
                updaterObject.AddComponent<Updater>();
                // Keeps the forwarder alive across scene loads.
                DontDestroyOnLoad(updaterObject);
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        // An event with no subscribers is null, hence the checks.
        if (onUpdate != null)
            onUpdate();
    }

    void FixedUpdate()
    {
        if (onFixedUpdate != null)
            onFixedUpdate();
    }

    void LateUpdate()
    {
        if (onLateUpdate != null)
            onLateUpdate();
    }

    private void OnDestroy()
    {
        // Clearing the reference lets the next Instance access build a fresh object.
        _instance = null;
    }
}
