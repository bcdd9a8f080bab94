/*
 * Collects every active object tagged Map, followed by every object tagged Ground, into one array
 * at startup. On a headless server nothing is collected and mapObjects stays null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapContainer : ManualSingletonMono<MapContainer> {

	[HideInInspector]
	public GameObject[] mapObjects;
	
	void Start () {
		if(!OverloadSFS.isServerHeadless)
		{
			GameObject[] originalMap = GameObject.FindGameObjectsWithTag("Map");
			
			GameObject[] ground = GameObject.FindGameObjectsWithTag("Ground");
			// Sized for both sets, with index carried across the two loops so Ground entries
			// follow Map entries.
			mapObjects = new GameObject[originalMap.Length + ground.Length];
			int index = 0;
			for (int i = 0 ; i < originalMap.Length ; i ++)
			{
				mapObjects[index] = originalMap[i];
				index ++;
			}
			for (int i = 0 ; i < ground.Length ; i ++)
			{
				mapObjects[index] = ground[i];
				index ++;
			}
		}
	}
}
