/*
 * Base for components that place and reclaim one spawned GameObject at a cached spawn pose.
 * SetCachedTransform must run, usually from Init, before cachedPosition or cachedRotation are
 * used. Despawn re-parents the object under the spawner at zero local offset and hides it, so it
 * can be reused. The event hooks are empty here and are overridden where needed.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public abstract class Spawner : MonoBehaviour
	{
		public enum State
		{
			None,
			Idle,
			Wait,
			Encounter,
			Patrol,
			Attack,
			End
		}

		// 고유 ID.
		public string UID = string.Empty;

		protected State curState = State.None;

		private GameMgr gm = null;
		/// <summary>
		/// Looked up on first access and cached. A null result is looked up again on the next
		/// access.
		/// </summary>
		protected GameMgr GM

		{
			get
			{
				if(gm == null)
				{
					gm = Util.GetGameManager();
				}
				
				return gm;
			}
		}

		protected GameObject spawned = null;

		protected Transform cachedTransform;
		public Transform CachedTransform
		{
			get { return cachedTransform; }
		}
		protected Transform cachedSpawnedTransform;

		protected Vector3 cachedPosition = Vector3.zero;
		public void SetCachedTransform()
		{
			cachedTransform = transform;
			cachedPosition = cachedTransform.position;
			cachedRotation = cachedTransform.rotation;
			cachedScale = cachedTransform.localScale;
		}
		protected Quaternion cachedRotation = Quaternion.identity;
		protected Vector3 cachedScale = Vector3.zero;
		protected Vector3 targetPosition = Vector3.zero;

		protected virtual void Awake()
		{
			// Removes any Renderer and MeshFilter so the spawner itself is not drawn.
			if(GetComponent<Renderer>() != null)
			{
				Destroy( GetComponent<Renderer>() );
			}
			
			MeshFilter mf = GetComponent<MeshFilter>();
			if(mf != null)
			{
				Destroy(mf);
			}
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual void Init()
		{
			SetCachedTransform();

			// The default Init snaps the spawner to the ground contact point, while cachedPosition
			// keeps the position from before the snap.
			Vector3 v = cachedTransform.position;
			v = Util.GetGroundContact(v);
			cachedTransform.position = v;
		}

		public virtual void Summon(Vector3 pos)
		{
		}

		public virtual void OnSummon(Vector3 pos, string method)
		{
		}

		public abstract GameObject Spawn();

		public virtual void Despawn()
		{
			// Requires spawned to be non-null.
			Transform t = spawned.transform;
			t.parent = cachedTransform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;

			spawned.SetActive(false);

			targetPosition = Vector3.zero;
		}

		public virtual void OnDie()
		{
		}
		
		public virtual void OnEnd()
		{
		}

		public virtual void OnSpawnedDie()
		{
		}

		public virtual void OnSpawnedEnd()
		{
		}

		public virtual void OnStartCombat()
		{
		}

		public virtual void OnDamage(float remain_hp)
		{
		}

		public virtual void OnSuicide()
		{
		}

		public virtual void DropBodyParts(BodyParts parts, Vector3 pos)
		{
		}
		
		protected virtual void Update()
		{
		}

		protected virtual void SpawnCoroutine()
		{
		}

		public void SetState(State state)
		{
			// Setting the current state again does nothing.
			if (curState == state)
				return;

			curState = state;
		}

		public void ResetState()
		{
			SetState(State.None);
		}
		
		// 맵 정보 갱신용.
		public virtual void ImportMapInfo<T>(T data)
		{
		}
	}
}
