/*
 * Prefab helpers: instantiate a prefab (given, or loaded from a Resources path) under an optional
 * parent, keeping the prefab's local position, rotation and scale relative to that parent, and
 * clear the children of a container. A path that loads nothing gives null (callers check).
 */
using UnityEngine;

public static class SGGameObjectUtils
{
    public static GameObject LoadGameObject(string path)
    {
        return LoadGameObject(null, path);
    }

    public static GameObject LoadGameObject(Transform parent, string path)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogWarning("SGGameObjectUtils: can't load prefab " + path);
            return null;
        }
        return LoadGameObject(parent, prefab);
    }

    public static GameObject LoadGameObject(GameObject prefab)
    {
        return LoadGameObject(null, prefab);
    }

    public static GameObject LoadGameObject(Transform parent, GameObject prefab)
    {
        GameObject obj = Object.Instantiate(prefab);
        if (parent != null)
        {
            obj.transform.SetParent(parent, false);
        }
        return obj;
    }

    /// <summary>
    /// Loads a prefab asset by its path inside Resources (where the game's assets live) and
    /// instantiates it under parent, as LoadGameObject does.
    /// </summary>
    public static GameObject LoadGameObjectFromAsset(Transform parent, string path)
    {
        return LoadGameObject(parent, path);
    }

    /// <summary>
    /// Destroys every child of the container at once: callers refill it in the same frame and look
    /// the new children up by name.
    /// </summary>
    public static void ClearAllChild(GameObject container)
    {
        Transform trans = container.transform;
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            Object.DestroyImmediate(trans.GetChild(i).gameObject);
        }
    }
}
