/*
 * Base for spawners whose object appears on demand and can drop items after death. Init starts in
 * None. OnIdle spawns only from None, and OnHide goes back to None and despawns unless the state
 * is End.
 */
using UnityEngine;
using Ire;
using BMNet;

namespace Ire
{
	public abstract class ItemBaseSpawner : Spawner
	{
		protected ItemData[] drop_items;

		protected ItemBaseSpawner()
		{
		}

		public override void Init()
		{
			base.Init();
			SetState( State.None );
		}

		public override GameObject Spawn()
		{
			spawned.SetActive(true);
			cachedSpawnedTransform = spawned.transform;
			cachedSpawnedTransform.parent = null;
			// A zero targetPosition means no target was set, so cachedPosition is used instead,
			// and the result is snapped to the ground.
			cachedSpawnedTransform.position = Util.GetGroundContact(targetPosition == Vector3.zero ? cachedPosition : targetPosition);
			cachedSpawnedTransform.rotation = cachedRotation;
			return spawned;
		}

		public virtual void OnHide()
		{
			if (curState == State.End)
				return;
			SetState(State.None);
			Despawn();		
		}
		
		public virtual void OnIdle()
		{
			if (curState == State.None)
			{
				SetState( State.Idle );
				Spawn();
			}
		}
		
		public override void OnSpawnedDie()
		{
			// ItemDrop is called by name half a second after the spawned object dies.
			Invoke("ItemDrop", 0.5f);
		}

		public override void OnSpawnedEnd()
		{
			Despawn();
		}

		public virtual void ItemDrop()
		{
			if (drop_items != null && drop_items.Length > 0)
			{
				drop_items.Initialize();
				// The array is cleared so that a later ItemDrop call finds nothing to drop.
				drop_items = null;
			}
		}
	}
}
