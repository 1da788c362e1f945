/*
 * Shared base for unlimited monster spawners; they pool in Init once the Mother is found and base
 * Init has run. A static CoroutineScheduler is advanced once per frame by whichever instance
 * updates first, and LateUpdate clears the flag. OnAttack spawns in the Attack state and
 * immediately reports the spawner as dead and ended to the Mother.
 */
using System.Collections.Generic;
using UnityEngine;

using BMNet;

namespace Ire
{
	public abstract class UnlimitedMonsterBaseSpanwner : UnlimitedSpawner
	{
		protected MonsterController controller;
		protected Mother mother;

		protected abstract void Pooling();

		protected static CoroutineScheduler scheduler = new CoroutineScheduler();
		protected static bool is_updated_scheduler = false;

		public override void Init()
		{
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
			SetState(State.Attack);
			
			Spawn();
			
			mother.DieSpawner(this);
			mother.EndSpawner(this);
		}

		public override void OnSuicide()
		{
			if (curState != State.None && curState != State.End)
			{
				controller.OnPlayerSuccess();
			}
		}

		protected override void SpawnCoroutine()
		{
			controller = spawned.GetComponent<MonsterController>();

			List<GameObject> points = new List<GameObject>();
			points.Add(gameObject);

			State state = curState;
			
			// Only the Attack state starts combat; every state then patrols the single point of
			// this spawner.
			switch(state)
			{
			case State.Attack:
				controller.StartCombat();
				break;
			}
			
			controller.Patrol(points.ToArray());
		}
	}
}
