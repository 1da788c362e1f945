/*
 * Common logic for monster-like spawners that report to a parent Mother. Each On* request spawns
 * from None in the matching state. Attack requests also reach a monster that is already Idle, Wait
 * or Patrol. The actual spawn runs later on a scheduler that all instances share. Death, damage,
 * summon and end events are forwarded to the Mother.
 */
using UnityEngine;
using System.Collections.Generic;
using Ire;
using BMNet;

namespace Ire
{
	public abstract class MonsterBaseSpawner : ItemBaseSpawner
	{
		public GameObject[] patrolPoints;
		protected MonsterController controller;
		protected Mother mother;

		/// <summary>
		/// Shared by all instances; the is_updated_scheduler flag makes only the first spawner to
		/// Update in a frame advance it, and LateUpdate clears the flag for the next frame.
		/// </summary>
		protected static CoroutineScheduler scheduler = new CoroutineScheduler();
		protected static bool is_updated_scheduler = false;
		
		protected abstract void Pooling();

		protected MonsterBaseSpawner()
		{
		}

		public override void Init()
		{
			// Mother is resolved before base.Init and Pooling, which subclasses may use.
			if (mother == null)
				mother = GetComponentInParent<Mother>();

			base.Init();
			Pooling();
		}

		protected override void Update()
		{
			if (!is_updated_scheduler)
			{
				scheduler.UpdateAllCoroutines(Time.frameCount, Time.time);
				is_updated_scheduler = true;
			}
		}

		protected void LateUpdate()
		{
			is_updated_scheduler = false;
		}

		public virtual void OnAttack()
		{
			if (curState == State.End || curState == State.Encounter)
				return;

			// From None the spawner spawns straight into Attack; from Idle, Wait or Patrol it
			// starts combat on the live controller, or only sets Attack if no controller exists
			// yet.
			if (curState == State.None)
			{
				SetState(State.Attack);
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
		
		public virtual void OnWait()
		{
			if (curState == State.End)
				return;
			
			if (curState == State.None)
			{
				SetState(State.Wait);
				Spawn();
				return;
			}
		}

		public virtual void OnEncounter()
		{
			if (curState == State.End)
				return;
			
			if (curState == State.None)
			{
				SetState(State.Encounter);
				Spawn();
				return;
			}
		}

		public virtual void OnPatrol()
		{
			if (curState == State.End)
				return;
			
			if (curState == State.None)
			{
				SetState(State.Patrol);
				Spawn();
				return;
			}
		}

		public override void OnStartCombat()
		{
			mother.StartCombat();
		}

		public override void OnDamage(float remain_hp)
		{
			mother.Hit(remain_hp);
		}

		public override void OnSuicide()
		{
			// Only a monster that is active (neither None nor End) reports player success.
			if (curState != State.None && curState != Spawner.State.End)
				controller.OnPlayerSuccess();
		}

		public override void OnDie()
		{
			mother.SuicideSpawner(this);
		}
		
		public override void Summon(UnityEngine.Vector3 pos)
		{
			mother.PlaySummon(pos);
		}

		protected override void SpawnCoroutine()
		{
			controller = spawned.GetComponent<MonsterController>();
			controller.Spawner = this;
			// Patrol is called for every state. Only Patrol passes the patrol points; Wait,
			// Encounter and Attack pass an empty array after their own call.
			List<GameObject> paths = new List<GameObject>();

			switch (curState)
			{
			case Spawner.State.Wait:
				controller.Wait();
				break;

			case Spawner.State.Encounter:
				controller.Encounter();
				break;

			case Spawner.State.Patrol:
				if (patrolPoints != null && patrolPoints.Length > 0)
					paths.AddRange(patrolPoints);
				break;
				
			case Spawner.State.Attack:
				controller.StartCombat();
				break;
			}
			
			controller.Patrol(paths.ToArray());
		}

		public override void ItemDrop()
		{
			if (drop_items == null || drop_items.Length == 0)
				return;
			
			// Falls back to the spawner's own position when no object has been spawned.
			DropItem drop = DropItem.CreateObject(cachedSpawnedTransform != null ? cachedSpawnedTransform.position : transform.position);
			drop.Init(drop_items);
			base.ItemDrop();
		}
		
		public override void OnSpawnedDie()
		{
			// The Mother is told first, then the base schedules the delayed ItemDrop.
			if (mother != null)
				mother.DieSpawner(this);
			
			base.OnSpawnedDie();
		}
		
		public override void OnSpawnedEnd()
		{
			// The state is reset to None before despawning, so a later On* request can spawn the
			// monster again.
			SetState(State.None);
			Despawn();
			
			mother.EndSpawner(this);
		}
	}
}
