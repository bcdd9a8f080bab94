/*
 * Gives type T one lazily created shared instance, returned by Instance.
 */
using UnityEngine;

public abstract class Singleton<T> where T : new()
{
    protected static T instance;
    protected Singleton()
    {

    }
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // default(T) is null for reference types, so Activator builds T through its
                // parameterless constructor.
                instance = (default(T) == null) ? (System.Activator.CreateInstance<T>()) : (default(T));
            }
            return instance;
        }
    }
}
