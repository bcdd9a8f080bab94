/*
 * Keeps one object per name alive across scene loads: the first to wake is cached in a static
 * dictionary, and later same-named copies are destroyed at once.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("FendaRel/Global Data")]
public class GlobalData : MonoBehaviour
{
    static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (cache.ContainsKey(name))
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            cache[name] = gameObject;
        }
    }
}
