/*
 * Static front for PathologicalGames SpawnPools: one pool for monsters and one per owner GUID for
 * particles, the latter under a shared ParticlePool root. Initialize must run first. The AddTo
 * methods preload by spawning a prefab and despawning it at once, after which the Spawn methods
 * reuse those instances. Despawn and IsSpawned pick the pool by the object's tag, and an object
 * that no pool holds is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

namespace Ire
{
public class Pools
{
	/// <summary>
	/// Number of instances per prefab that AddToPool creates directly with SpawnNew before it
	/// switches to pool.Spawn.
	/// </summary>
	static int limitAmount = 5;

	static GameObject particlePool = null;
	static SpawnPool monsterPool = null;
	/// <summary>
	/// Particle pools keyed by owner GUID, so each owner's particles are pooled apart.
	/// </summary>
	static Dictionary<string, SpawnPool> particlePools = new Dictionary<string, SpawnPool>();

	static bool useParticlePool = false;
	
	public static void Initialize()
	{
		useParticlePool = true;
		if (useParticlePool && particlePool == null)
		{
			particlePool = new GameObject("ParticlePool");
			particlePools.Clear();
		}

		if (monsterPool == null)
		{
			GameObject go = new GameObject("MonsterPool");
			monsterPool = go.AddComponent<SpawnPool>();
			monsterPool.logMessages = false;
		}
	}
	
	public static void Destroy()
	{
		particlePools.Clear();

		particlePool = null;
		monsterPool = null;
	}
	
	/// <summary>
	/// The first call for a prefab registers a PrefabPool capped at limitAmount and spawns through
	/// the pool. While totalCount is below 5, each call adds a new instance with SpawnNew; after
	/// that it uses pool.Spawn. Example: with 3 instances the next call creates a fourth; with 5 it
	/// goes through Spawn.
	/// </summary>
	static Transform AddToPool(SpawnPool pool, GameObject prefab, Vector3 pos, Quaternion rot)
	{
		Transform item_transform = null;
		
		PrefabPool prefab_pool = pool.GetPrefabPool(prefab);
		if (prefab_pool == null)
		{
			prefab_pool = new PrefabPool(prefab.transform);
			prefab_pool.limitAmount = limitAmount;
			
			pool.CreatePrefabPool(prefab_pool, pos);// as add to pool
			item_transform = pool.Spawn(prefab, pos, rot);
		}
		else if (prefab_pool.totalCount < limitAmount)
		{
			item_transform = prefab_pool.SpawnNew(pos, rot);
		}
		else
		{
			item_transform = pool.Spawn(prefab, pos, rot);
		}
		
		return item_transform;
	}

	public static void AddToParticlePool(MoveController owner, GameObject particle_prefab)
	{
		// An empty GUID has no pool key, so nothing is preloaded.
		if (owner.GUID == string.Empty)
			return;

		if (particlePool == null)
			return;

		particle_prefab.tag = "Particle";

		Transform particle_transform = null;

		SpawnPool particle_pool = null;
		if (particlePools.TryGetValue(owner.GUID, out particle_pool))
		{
			if (particle_pool != null)
				particle_transform = AddToPool(particle_pool, particle_prefab, Vector3.zero, Quaternion.identity);
		}
		else
		{
			GameObject pool_go = new GameObject(owner.GUID.ToString());
			if (pool_go != null)
			{
				pool_go.transform.parent = particlePool.transform;
				particle_pool = pool_go.AddComponent<SpawnPool>();
				if (particle_pool != null)
				{
					particle_pool.logMessages = false;
					particlePools.Add(owner.GUID, particle_pool);
					particle_transform = AddToPool(particle_pool, particle_prefab, Vector3.zero, Quaternion.identity);
				}
			}
		}

		if (particle_transform != null)
		{
			ParticleRecycle particle_recycle = particle_transform.gameObject.GetComponent<ParticleRecycle>();
			if (particle_recycle == null)
				particle_recycle = particle_transform.gameObject.AddComponent<ParticleRecycle>();

			particle_recycle.SetParticleOptions(owner);

            // Audio players are stopped, which also cancels any delayed Play queued by their
            // OnEnable, so the preload spawn makes no sound before it is despawned.
            PlayAudio[] audio_player = particle_transform.gameObject.GetComponentsInChildren<PlayAudio>(true);
            foreach (PlayAudio player in audio_player)
            {
                player.Stop();
            }
            
            particle_pool.Despawn(particle_transform);		    
		}
	}
	
	public static Transform AddToMonsterPool(GameObject monster_prefab, Vector3 pos, Quaternion rot)
	{
		if (monsterPool == null)
			return null;
		
		Transform monster_transform = AddToPool(monsterPool, monster_prefab, pos, rot);
		if (monster_transform != null)
		{
			monsterPool.Despawn(monster_transform);
			return monster_transform;
		}
		
		return null;
	}
	
	/// <summary>
	/// Only Particle-tagged prefabs are handled. With pooling on, the spawner's GUID must already
	/// have a pool from AddToParticlePool, otherwise the result is null; with pooling off the
	/// prefab is instantiated. The instance is detached from the pool hierarchy and gets a
	/// ParticleRecycle plus the spawner's options.
	/// </summary>
	public static GameObject SpawnParticle(MoveController spawner, GameObject prefab, Vector3 pos, Quaternion rot)
	{	
		string guid = spawner.GUID;
		Transform transform = null;

		switch(prefab.tag)
		{
		case "Particle":
			if (particlePool == null)
			{
                GameObject o = GameObject.Instantiate(prefab, pos, rot) as GameObject;
				transform = o.transform;
				transform.parent = null;
			}
			else
			{
                SpawnPool particle_pool = null;
				if (particlePools.TryGetValue(guid, out particle_pool))
				{
					if (particle_pool != null)
					{
						transform = particle_pool.Spawn(prefab.transform, pos, rot);
						transform.parent = null;
					}
				}
			}
			
			if (transform != null)
			{
				ParticleRecycle particle_recycle = transform.gameObject.GetComponent<ParticleRecycle>();
				if (particle_recycle == null)
					particle_recycle = transform.gameObject.AddComponent<ParticleRecycle>();
			
				particle_recycle.SetParticleOptions(spawner);
			}
			break;
		default:
			return null;
		}

		return transform != null ? transform.gameObject : null;
	}
	
	public static GameObject SpawnMonster(GameObject prefab, Vector3 pos, Quaternion rot)
	{	
		Transform transform = null;
		
		switch(prefab.tag)
		{
		case "Monster":
			transform = monsterPool.Spawn(prefab.transform, pos, rot);
			transform.parent = null;
			break;
		default:
			return null;
		}
		
		return transform.gameObject;
	}

	public static void Despawn(GameObject instance)
	{
		switch (instance.tag)
		{
		case "Particle":
			if (particlePool == null)
			{
				GameObject.Destroy(instance);
			}
			else
			{
				// Each owner pool is checked in turn; the first that reports the instance as
				// spawned takes it back and reparents it under its own transform.
				foreach (SpawnPool spawn_pool in particlePools.Values)
				{
					if (spawn_pool.IsSpawned(instance.transform))
					{
						spawn_pool.Despawn(instance.transform, spawn_pool.transform);
						return;
					}
				}

				// A particle that no owner pool spawned is destroyed instead.
				GameObject.Destroy(instance);
			}
			break;
		case "Monster":
			if (monsterPool != null)
				monsterPool.Despawn(instance.transform, monsterPool.transform);
			else
				GameObject.Destroy(instance);
			break;
		default :
			GameObject.Destroy(instance);
			break;
		}
	}

	public static bool IsSpawned(GameObject instance)
	{
		switch (instance.tag)
		{
		case "Particle":
			if (particlePool == null)
			{
				return false;
			}
			else
			{
				foreach (SpawnPool spawn_pool in particlePools.Values)
				{
					if (spawn_pool.IsSpawned(instance.transform))
						return true;
				}
			}
			break;
		case "Monster":
			if (monsterPool.IsSpawned(instance.transform))
				return true;
			break;
		}

		return false;
	}
}
}
