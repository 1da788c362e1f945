/*
 * Keeps one pooled prefab instance per spawner and relays its damage, death and end events to the
 * Mother found in a parent. Init must cache this transform before Pooling, because Pooling places
 * the hidden instance at the cached pose.
 */
using UnityEngine;

using BMNet;

namespace Ire
{
	public class ObjectSpawner : Spawner
	{
		protected Mother mother;
		public GameObject prefab;

		public override void Init()
		{
			SetCachedTransform();
			Pooling();

			mother = GetComponentInParent<Mother>();

			SetState(State.Idle);
		}

		protected virtual void Pooling()
		{
			spawned = Instantiate(prefab) as GameObject;
			cachedSpawnedTransform = spawned.transform;
			cachedSpawnedTransform.parent = cachedTransform;
			cachedSpawnedTransform.position = cachedPosition;
			cachedSpawnedTransform.rotation = cachedRotation;

			spawned.SetActive(false);
		}

		public override GameObject Spawn()
		{
			spawned.SetActive(true);
			cachedSpawnedTransform = spawned.transform;
			cachedSpawnedTransform.parent = null;
			cachedSpawnedTransform.position = cachedPosition;
			cachedSpawnedTransform.rotation = cachedRotation;

			return spawned;
		}

		public override void OnDamage(float remain_hp)
		{
			mother.Hit(remain_hp);
		}

		public override void OnSpawnedDie()
		{
			mother.DieSpawner(this);
		}

		public override void OnSpawnedEnd()
		{
			SetState(State.End);
			mother.EndSpawner(this);
			Despawn();
		}

		public override void Despawn()
		{
			base.Despawn();

			// After the base class re-parents and hides the instance, the spawner's own GameObject
			// is also deactivated.
			gameObject.SetActive(false);
		}
	}
}
