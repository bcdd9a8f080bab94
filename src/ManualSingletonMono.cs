/*
 * Base of the per-scene managers (GarageSceneController, MainUI, SpawnManager, ...). Unlike
 * UISingleton it does not search the scene or survive scene loads: each manager registers itself
 * when it wakes up and is reachable through Instance (or instance) until it is destroyed.
 */
using UnityEngine;

public class ManualSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    static T current;

    /// <summary>
    /// The registered manager, or null when none woke up or it was destroyed. Subclasses may
    /// declare their own OnDestroy, which hides the base one, so a destroyed manager is dropped
    /// here on access (a destroyed object compares equal to null).
    /// </summary>
    public static T Instance
    {
        get
        {
            if (current == null)
            {
                current = null;
            }
            return current;
        }
    }

    /// <summary>Same as Instance.</summary>
    public static T instance
    {
        get { return Instance; }
    }

    /// <summary>
    /// The latest manager to wake up replaces the registered one.
    /// </summary>
    protected virtual void Awake()
    {
        current = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }
}
