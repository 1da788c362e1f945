// Stand-in for PathologicalGames.SpawnPool (PoolManager plug-in): a group of prefab pools that spawns by reusing despawned instances.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// Spawns prefab instances by reusing despawned ones, one PrefabPool per prefab; spawning an
	/// unknown prefab first makes its pool with one preloaded instance. Spawn activates the
	/// instance, then sends OnSpawned; Despawn sends OnDespawned while the instance is active, then
	/// reparents and deactivates it. Scripts receive these messages with this pool as argument when
	/// they take one. An instance this pool did not spawn is not despawned.
	/// </summary>
	public class SpawnPool : MonoBehaviour
	{
		public bool logMessages = false;

		private readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

		public PrefabPool GetPrefabPool(GameObject prefab)
		{
			if (prefab == null)
				return null;

			foreach (PrefabPool prefabPool in prefabPools)
			{
				if (prefabPool.prefabGO == prefab)
					return prefabPool;
			}
			return null;
		}

		// Adds the prefab pool to this group; its first instance is made at once and waits, despawned, at the given position.
		public void CreatePrefabPool(PrefabPool prefabPool, Vector3 position)
		{
			if (GetPrefabPool(prefabPool.prefabGO) != null)
				return;

			prefabPool.spawnPool = this;
			prefabPools.Add(prefabPool);

			Transform preloaded = prefabPool.SpawnNew(position, Quaternion.identity);
			prefabPool.DespawnInstance(preloaded);
			preloaded.gameObject.SetActive(false);
			Log("preloaded " + preloaded.name);
		}

		public Transform Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			return Spawn(prefab.transform, position, rotation);
		}

		public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
		{
			PrefabPool prefabPool = GetPrefabPool(prefab.gameObject);
			if (prefabPool == null)
			{
				prefabPool = new PrefabPool(prefab);
				CreatePrefabPool(prefabPool, position);
			}

			Transform instance = prefabPool.SpawnInstance(position, rotation);
			instance.gameObject.SetActive(true);
			Log("spawned " + instance.name);
			BroadcastToInstance(instance, "OnSpawned");
			return instance;
		}

		public void Despawn(Transform instance)
		{
			Despawn(instance, transform);
		}

		public void Despawn(Transform instance, Transform parent)
		{
			PrefabPool prefabPool = FindOwner(instance);
			if (prefabPool == null)
			{
				Log(instance.name + " is not spawned by this pool");
				return;
			}

			BroadcastToInstance(instance, "OnDespawned");
			prefabPool.DespawnInstance(instance);
			instance.parent = parent;
			instance.gameObject.SetActive(false);
			Log("despawned " + instance.name);
		}

		public bool IsSpawned(Transform instance)
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				if (prefabPool.spawned.Contains(instance))
					return true;
			}
			return false;
		}

		private PrefabPool FindOwner(Transform instance)
		{
			foreach (PrefabPool prefabPool in prefabPools)
			{
				if (prefabPool.spawned.Contains(instance))
					return prefabPool;
			}
			return null;
		}

		private void Log(string message)
		{
			if (logMessages)
				Debug.Log("SpawnPool " + name + ": " + message);
		}

		// Like BroadcastMessage: every script on the instance and its active children that has the message gets it,
		// with this pool as the argument when the method takes one.
		private void BroadcastToInstance(Transform instance, string message)
		{
			foreach (MonoBehaviour behaviour in instance.GetComponentsInChildren<MonoBehaviour>())
			{
				MethodInfo method = FindMessage(behaviour.GetType(), message);
				if (method == null)
					continue;

				object[] args = method.GetParameters().Length == 0 ? null : new object[] { this };
				method.Invoke(behaviour, args);
			}
		}

		private static MethodInfo FindMessage(Type type, string message)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(flags))
				{
					if (method.Name != message)
						continue;

					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == 0)
						return method;
					if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(SpawnPool)))
						return method;
				}
			}
			return null;
		}
	}
}
