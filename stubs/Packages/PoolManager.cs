// Stand-in for the PathologicalGames PoolManager package (not available here): PoolManager.Pools
// maps a pool name to a SpawnPool, made by the scene (a SpawnPool component) or on first use.
// Spawn reuses a despawned instance of the prefab or instantiates one, under the pool, and
// activates it; Despawn deactivates it at once or after a delay (a coroutine on the pool).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		// The live pool of that name; a pool that is missing (or was destroyed) is made on the spot.
		public SpawnPool this[string key]
		{
			get
			{
				SpawnPool pool;
				if (pools.TryGetValue(key, out pool) && pool != null) return pool;
				GameObject go = new GameObject(key);
				pool = go.AddComponent<SpawnPool>();
				pool.poolName = key;
				pools[key] = pool;
				return pool;
			}
		}

		internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }

		internal void Remove(SpawnPool pool)
		{
			SpawnPool current;
			if (pools.TryGetValue(pool.poolName, out current) && current == (object)pool) pools.Remove(pool.poolName);
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		// The pool's name in PoolManager.Pools (the object's name when left empty).
		public string poolName = string.Empty;

		// The prefabs this pool spawns by name; the scene may fill it, Spawn(prefab) adds to it, and a
		// name not found here is looked up with Resources.Load<GameObject>(name).
		public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

		private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		private readonly Dictionary<Transform, int> spawnCount = new Dictionary<Transform, int>();
		private readonly List<Transform> despawned = new List<Transform>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		public Transform Spawn(string prefabName)
		{
			Transform prefab;
			if (!prefabs.TryGetValue(prefabName, out prefab) || prefab == null)
			{
				GameObject go = Resources.Load<GameObject>(prefabName);
				if (go == null)
				{
					Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
					return null;
				}
				prefab = go.transform;
				prefabs[prefabName] = prefab;
			}
			return Spawn(prefab);
		}

		public Transform Spawn(GameObject prefab) { return Spawn(prefab.transform); }

		public Transform Spawn(Transform prefab)
		{
			if (!prefabs.ContainsKey(prefab.name)) prefabs[prefab.name] = prefab;
			Transform inst = null;
			despawned.RemoveAll(t => t == null);
			foreach (Transform t in despawned)
			{
				if (prefabOf[t] == prefab) { inst = t; break; }
			}
			if (inst != null)
			{
				despawned.Remove(inst);
				inst.position = prefab.position;
				inst.rotation = prefab.rotation;
			}
			else
			{
				inst = Instantiate(prefab, prefab.position, prefab.rotation);
				inst.SetParent(transform, true);
				prefabOf[inst] = prefab;
			}
			int n;
			spawnCount.TryGetValue(inst, out n);
			spawnCount[inst] = n + 1;
			inst.gameObject.SetActive(true);
			return inst;
		}

		public void Despawn(Transform instance)
		{
			if (instance == null) return;
			if (prefabOf.ContainsKey(instance))
			{
				if (!despawned.Contains(instance)) despawned.Add(instance);
			}
			else
			{
				Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool");
			}
			instance.gameObject.SetActive(false);
		}

		public void Despawn(Transform instance, float seconds)
		{
			int n;
			spawnCount.TryGetValue(instance, out n);
			StartCoroutine(DespawnLater(instance, seconds, n));
		}

		// Despawns after the delay unless the instance was despawned and spawned again meanwhile.
		private IEnumerator DespawnLater(Transform instance, float seconds, int count)
		{
			yield return new WaitForSeconds(seconds);
			int n;
			spawnCount.TryGetValue(instance, out n);
			if (n == count && instance != null && !despawned.Contains(instance)) Despawn(instance);
		}
	}
}
