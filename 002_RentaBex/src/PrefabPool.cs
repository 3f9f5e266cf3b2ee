// Pool of effect instances: Spawn reuses a despawned copy of the prefab (or makes one) and sends it
// OnSpawned; Despawn sends OnDespawned and deactivates it for the next Spawn.
using System.Collections.Generic;
using UnityEngine;

public static class PrefabPool
{
	sealed class Pool
	{
		public int size;
		public readonly List<Transform> free = new List<Transform>();
	}

	static readonly Dictionary<Transform, Pool> pools = new Dictionary<Transform, Pool>(ReferenceEqualityComparer.Instance);
	static readonly Dictionary<Transform, Pool> owners = new Dictionary<Transform, Pool>(ReferenceEqualityComparer.Instance);

	/// <summary>Keeps up to poolSize despawned instances of prefab for reuse (-1: no limit).</summary>
	public static void RegisterPrefab(Transform prefab, int poolSize)
	{
		if (!prefab)
			return;
		Forget(pools);
		Forget(owners);
		Pool pool = PoolOf(prefab);
		pool.size = pool.size < 0 || poolSize < 0 ? -1 : Mathf.Max(pool.size, poolSize);
	}

	/// <summary>An active instance of prefab at position and rotation under parent; null for no prefab.
	/// Instances of a prefab never registered are not kept when despawned.</summary>
	public static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation, Transform parent)
	{
		if (!prefab)
			return null;
		Pool pool = PoolOf(prefab);
		Transform instance = null;
		while (!instance && pool.free.Count > 0)
		{
			instance = pool.free[pool.free.Count - 1];
			pool.free.RemoveAt(pool.free.Count - 1);
		}
		if (instance)
		{
			instance.SetParent(parent, false);
			instance.position = position;
			instance.rotation = rotation;
			instance.gameObject.SetActive(true);
		}
		else
		{
			instance = Object.Instantiate(prefab, position, rotation, parent);
			owners[instance] = pool;
		}
		instance.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	public static void Despawn(Transform instance)
	{
		if (!instance || !instance.gameObject.activeSelf)
			return;
		instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
		instance.gameObject.SetActive(false);
		Pool pool;
		if (owners.TryGetValue(instance, out pool) && (pool.size < 0 || pool.free.Count < pool.size))
			pool.free.Add(instance);
		else
		{
			owners.Remove(instance);
			Object.Destroy(instance.gameObject);
		}
	}

	static Pool PoolOf(Transform prefab)
	{
		Pool pool;
		if (!pools.TryGetValue(prefab, out pool))
			pools[prefab] = pool = new Pool();
		return pool;
	}

	// Drops the entries of destroyed objects (prefabs and instances of unloaded scenes).
	static void Forget(Dictionary<Transform, Pool> map)
	{
		var dead = new List<Transform>();
		foreach (Transform t in map.Keys)
			if (!t)
				dead.Add(t);
		foreach (Transform t in dead)
			map.Remove(t);
	}
}
