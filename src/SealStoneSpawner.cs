/*
 * Pooled object spawner whose Init first checks the monster index imported from map data. It sets
 * the parent Mother's tribe from that entry, or destroys this object when the index is 0 or
 * unknown. The pool uses the inspector prefab, and Spawn links the SealStoneController to this
 * spawner.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class SealStoneSpawner : ObjectSpawner
	{
		protected int index = -1;

		public override void Init()
		{
			SDataMonster sMonster = null;

			if ( index != 0 )
			{
				sMonster = SystemDataMgr.Instance.MonsterMgr.Find(index);

				if ( sMonster != null )
				{
					SetCachedTransform();
					Pooling();

					mother = GetComponentInParent<Mother>();
					mother.Tribe = sMonster.Tribe;

					SetState(State.Idle);
				}
				else
				{
					Destroy(gameObject);
				}
			}
			else
			{
				Destroy(gameObject);
			}
		}

		public void OnSpawn()
		{
			Spawn();
		}

		public void OnDespawn()
		{
			Despawn();
		}

		public override GameObject Spawn()
		{
			base.Spawn();

			SealStoneController controller = spawned.GetComponentInChildren<SealStoneController>();
			if ( controller != null )
			{
				controller.Spawner = this;
				controller.MonsterIndex = index;
				controller.OnSpawned();
			}

			return spawned;
		}
		
		public override void ImportMapInfo<T>(T data)
		{
			SpawnObjectData obj_data = data as SpawnObjectData;
			
			index = obj_data.index;
		}
	}
}
