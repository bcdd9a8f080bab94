/*
 * Gives each UI manager type one shared instance that survives scene loads, searching the scene
 * when none is registered yet.
 */
using UnityEngine;
using UnityEngine.UI;

//Template class for UI singletons
public class UISingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;
    public static T Instance
	{
		get
		{
			if(!IsInstanceValid())
			{
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
	
	public static bool IsInstanceValid()
	{
		return instance != null;
	}
	
	void Awake()
	{
        DontDestroyOnLoad(this);
		// The first object to wake up is registered; a later copy (the scene loaded again) is
		// destroyed.
		if(instance == null)
		{
			instance = this as T;
		}
		else if(instance != this)
		{
			Destroy(gameObject);
		}
	}
}
