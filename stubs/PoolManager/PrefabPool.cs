// Stand-in for PathologicalGames.PrefabPool (PoolManager plug-in): the spawned and despawned instances of one prefab.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class PrefabPool
	{
		public Transform prefab;
		internal GameObject prefabGO;
		internal SpawnPool spawnPool;

		// Kept as the pool's setting; like the plug-in's default (instance limiting off), it does not cap spawning.
		public int limitAmount = 100;

		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
			prefabGO = prefab.gameObject;
		}

		public int totalCount
		{
			get { return spawned.Count + despawned.Count; }
		}

		// Makes a new instance of the prefab, active, counted as spawned.
		public Transform SpawnNew(Vector3 position, Quaternion rotation)
		{
			GameObject instance = Object.Instantiate(prefabGO, position, rotation) as GameObject;
			instance.name = prefabGO.name + (totalCount + 1).ToString("000");
			if (spawnPool != null)
				instance.transform.parent = spawnPool.transform;
			instance.SetActive(true);

			spawned.Add(instance.transform);
			return instance.transform;
		}

		// Reuses a despawned instance when there is one, otherwise makes a new one.
		internal Transform SpawnInstance(Vector3 position, Quaternion rotation)
		{
			despawned.RemoveAll(t => t == null);
			if (despawned.Count == 0)
				return SpawnNew(position, rotation);

			Transform instance = despawned[0];
			despawned.RemoveAt(0);
			spawned.Add(instance);

			instance.parent = spawnPool.transform;
			instance.position = position;
			instance.rotation = rotation;
			return instance;
		}

		/// <summary>
		/// Despawning and reuse leave the instance's active state unchanged, unlike PoolManager,
		/// which deactivates on despawn and reactivates on reuse.
		/// </summary>
		internal void DespawnInstance(Transform instance)
		{
			spawned.Remove(instance);
			if (!despawned.Contains(instance))
				despawned.Add(instance);
		}
	}
}
