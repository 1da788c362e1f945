/*
 * A pooled monster spawner. Init looks up the monster by the imported index, loads its prefab and
 * sets the Mother's tribe. If nothing loads, it removes itself from the Mother and destroys its
 * own object. Spawn does not create anything at once; it queues SpawnCoroutine on a static queue,
 * and a coroutine on the shared scheduler dequeues and runs it. The spawned monster comes from the
 * pool, at targetPosition facing the local player or else at the cached pose, and Despawn returns
 * it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ire;
using BMNet;

namespace Ire
{
	public class MonsterSpawner : MonsterBaseSpawner
	{
		/// <summary>
		/// Stays -1 until ImportMapInfo sets it; Init only loads data for a value above 0.
		/// </summary>
		protected int index = -1;
		protected GameObject monster_prefab;
		public GameObject spawnEffectPrefab;

		public MonsterSpawner()
		{
		}
		
		protected delegate void SpawnDelegate();

		/// <summary>
		/// Shared by all monster spawners, so queued spawns from every instance run in the order
		/// they were queued.
		/// </summary>
		protected static Queue<SpawnDelegate> spawnQueue = new Queue<SpawnDelegate>();
				
		public override void Init()
		{
			mother = GetComponentInParent<Mother>();
			
			if (index > 0)
			{
				SDataMonster sdata = SystemDataMgr.Instance.MonsterMgr.Find(index);
				
				if (sdata != null)
				{
					monster_prefab = ResourcesMgr.LoadResource(Util.AppendString("Monster/", sdata.Resource)) as GameObject;
					mother.Tribe = sdata.Tribe;
				}
			}
		
			// It returns before base.Init, so Pooling never runs for a spawner that has been
			// removed.
			if (monster_prefab == null)
			{
				mother.RemoveUnusedSpawner(this);
				DestroyImmediate(gameObject);
				return;
			}

			base.Init();
		}

		public override void OnSummon(Vector3 pos, string method)
		{
			// Stored even when the request is ignored below.
			targetPosition = pos;
			
			if (curState == State.End || curState == State.Encounter)
				return;

			if (curState == State.None)
			{
				// Any other method string leaves the state None, so the queued SpawnCoroutine then
				// returns without spawning.
				switch (method)
				{
				case "OnAttack":
					SetState(State.Attack);
					break;
					
				case "OnEncounter":
					SetState(State.Encounter);
					break;
				}

				Spawn();
				return;
			}

			if (curState == State.Idle || curState == State.Wait || curState == State.Patrol)
			{
				if (controller != null)
					controller.StartCombat();
				else
					SetState(State.Attack);

				return;
			}
		}

		public override GameObject Spawn()
		{
			// Nothing is queued during WaitEnd or End; the method always returns null because the
			// object is created later.
			if (GM.CurProcess != GameMgr.GameProcess.WaitEnd && GM.CurProcess != GameMgr.GameProcess.End)
			{
				spawnQueue.Enqueue(SpawnCoroutine);
				scheduler.StartCoroutine(DeQueueSpawn());			
			}
			return null;
		}
		
		protected override void SpawnCoroutine()
		{
			// Guards against a double spawn and against a request that was reset to None before it
			// ran.
			if (spawned != null)
				return;
			
			if (curState == State.None)
				return;

			// It faces the local player from the summon point.
			if ( targetPosition != Vector3.zero )
				spawned = Pools.SpawnMonster(monster_prefab, Util.GetGroundContact(targetPosition), Quaternion.LookRotation(GM.LocalPlayer.CachedTransform.position - targetPosition));
			else
				spawned = Pools.SpawnMonster(monster_prefab, Util.GetGroundContact(cachedPosition), cachedRotation);

			if (spawned != null)
			{
				cachedSpawnedTransform = spawned.transform;
				controller = spawned.GetComponent<MonsterController>();

				if (controller != null)
				{
					controller.MonsterIndex = index;
					controller.OnSpawned();
			
					if (spawnEffectPrefab != null)
						controller.CreateParticle(spawnEffectPrefab.transform, string.Empty, false);
				}

				base.SpawnCoroutine();
			}
		}
		
		public override void Despawn()
		{
			if (controller != null)
				controller.OnDespawned();
			
			if (spawned != null)
				Pools.Despawn(spawned);
			
			// targetPosition is reset so the next spawn uses the cached pose.
			spawned = null;
			cachedSpawnedTransform = null;
			targetPosition = Vector3.zero;
		}

		protected override void Pooling()
		{
			if (monster_prefab == null)
				return;
			
			Transform tr = Pools.AddToMonsterPool(monster_prefab, cachedPosition, cachedRotation);
			
			if ( tr != null )
			{
				MonsterController mon = tr.GetComponent<MonsterController>();

				if (mon != null)
				{
					mon.LoadAdditionalData();
				
					if (spawnEffectPrefab != null)
					    Pools.AddToParticlePool(mon, spawnEffectPrefab);
				}
			}
		}
		
		protected static IEnumerator DeQueueSpawn()
		{
			// Each started coroutine dequeues at most one delegate, and it runs on the shared
			// scheduler when MonsterBaseSpawner.Update advances it.
			if (spawnQueue.Count > 0)
			{
				SpawnDelegate spawn = spawnQueue.Dequeue();
				spawn();
				yield return 0;
			}
		}

		protected override void OnDestroy()
		{
			monster_prefab = null;
			spawnEffectPrefab = null;
			base.OnDestroy();
		}

		public override void ImportMapInfo<T>(T data)
		{
			SpawnMonsterData monster = data as SpawnMonsterData;
			index = monster.index;
			// Index and drops must be imported before Init.
			drop_items = monster.drop_items.ToArray();
		}
	}
}
