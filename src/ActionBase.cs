/*
 * Detects hits for a spawned attack object. Init stores the owner, target and action data, looks
 * up the affect by name, takes the hit radius from the object's collider and registers attached
 * actions with the owner. Each frame, Update runs UpdateAction (by default one sphere check at the
 * object's position) and ends the action once it expires. CheckHit gathers targets, limits repeat
 * hits per target through hitCounts and GetAllowedHitCount, and applies a factory-made affect to
 * each. Finish destroys the action and then starts the owner's NextAction.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 공격 액션의 기본 컴포넌트.
	/// MoveController.CreateAction 이 캐릭터의 더미를 복제한 오브젝트에 붙인다.
	/// 자기 위치의 범위(Physics.OverlapSphere)에서 적대 레이어의 대상을 찾아 액션의 어펙트를 건다.
	/// HoldTime 동안 NumDot 번까지 같은 대상을 때릴 수 있다.
	/// </summary>
	public class ActionBase : MonoBehaviour
	{
		const float DEFAULT_RADIUS = 0.5f;

		protected MoveController owner;
		protected MoveController target;
		protected SDataAction actionData;
		protected SDataAffect affectData;

		protected Transform cachedTransform;
		public Transform CachedTransform
		{
			get
			{
				if (cachedTransform == null)
				{
					cachedTransform = transform;
				}
				return cachedTransform;
			}
		}

		protected float elapsedTime;
		/// <summary>
		/// Kept when the object has no collider or its bounds have zero extents.
		/// </summary>
		protected float hitRadius = DEFAULT_RADIUS;
		protected bool isEnd;

		protected GameObject effect;

		// 대상별로 맞힌 횟수
		protected Dictionary<MoveController, int> hitCounts = new Dictionary<MoveController, int>();
		List<MoveController> foundTargets = new List<MoveController>();

		// 캐릭터에 붙어서 애니메이션이 바뀌면 같이 사라지는 액션인지
		protected virtual bool IsAttached
		{
			get { return false; }
		}

		public virtual void Init(MoveController owner, MoveController target, SDataAction action_data)
		{
			this.owner = owner;
			this.target = target;
			actionData = action_data;

			cachedTransform = transform;
			elapsedTime = 0f;
			isEnd = false;
			hitCounts.Clear();

			affectData = null;
			if (owner != null && string.IsNullOrEmpty(action_data.AffectName) == false)
			{
				affectData = owner.GetAffect(action_data.AffectName);
			}

			// 범위는 더미의 충돌체 크기. 충돌은 직접 조사하므로 충돌체는 끕니다.
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				Vector3 extents = col.bounds.extents;
				// Uses the largest half-extent of the world bounds, so a box collider sized 1×2×1
				// gives a radius of 1.
				float radius = Mathf.Max(extents.x, Mathf.Max(extents.y, extents.z));
				if (radius > 0f)
				{
					hitRadius = radius;
				}
				col.enabled = false;
			}

			if (IsAttached && owner != null)
			{
				owner.AddAniAction(actionData.Name, this);
			}

			SpawnEffect();

			OnStart();
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void Update()
		{
			if (isEnd)
				return;

			// A destroyed owner ends the action at once, since target collection and the hostile
			// layers both come from the owner.
			if (owner == null)
			{
				Destroy();
				return;
			}

			float delta_time = Time.deltaTime;

			UpdateAction(delta_time);

			// Time advances after the hit check, so the first frame checks at elapsedTime 0, where
			// one hit per target is allowed.
			elapsedTime += delta_time;

			// UpdateAction in a subclass may already have ended the action this frame.
			if (isEnd == false && IsExpired())
			{
				Finish();
			}
		}

		// 기본 : 제자리에서 범위 공격
		protected virtual void UpdateAction(float delta_time)
		{
			CheckHit(CachedTransform.position, hitRadius);
		}

		protected virtual bool IsExpired()
		{
			return elapsedTime >= actionData.HoldTime;
		}

		//---------------------------------------------------
		// 대상 찾기

		// 지금까지 허용된 타격 횟수 (HoldTime 을 NumDot 으로 나눈 간격마다 하나씩)
		protected int GetAllowedHitCount()
		{
			// Example: HoldTime 1 and NumDot 3 give an interval of 0.333. At elapsed 0.5, count =
			// floor(1.5) + 1 = 2, so each target may have been hit twice by then. At 0.9 it would
			// reach 3, the cap. A HoldTime of zero or less allows all NumDot hits at once.
			int num_dot = Mathf.Max(1, actionData.NumDot);
			if (actionData.HoldTime <= 0f)
				return num_dot;

			float interval = actionData.HoldTime / num_dot;
			int count = Mathf.FloorToInt(elapsedTime / interval) + 1;

			return Mathf.Min(count, num_dot);
		}

		protected virtual void CollectTargets(Vector3 center, float radius, List<MoveController> targets)
		{
			// ToMe targets only the living owner and skips the sphere search entirely.
			if (actionData.Target == Target.ToMe)
			{
				if (owner.HP != null && owner.HP.IsAlive)
				{
					targets.Add(owner);
				}
				return;
			}

			int layers = owner.GetHostileLayers();
			if (layers == 0)
				return;

			Collider[] cols = Physics.OverlapSphere(center, radius, layers);
			for (int i = 0, max = cols.Length; i < max; ++i)
			{
				MoveController hit = cols[i].GetComponent<MoveController>();
				// One character can own several colliders. The Contains check keeps it to a single
				// entry per check.
				if (hit == null || hit == owner || targets.Contains(hit))
					continue;

				if (hit.IsTargetable() == false)
					continue;

				if (IsInAngle(hit) == false)
					continue;

				targets.Add(hit);
			}
		}

		// 액션의 Angle 이 있으면 앞쪽 부채꼴 안의 대상만
		protected bool IsInAngle(MoveController hit)
		{
			// An Angle of 0 or less, or 360 or more, means the attack has no cone limit.
			if (actionData.Angle <= 0 || actionData.Angle >= 360)
				return true;

			Vector3 to_target = hit.CachedTransform.position - GetOrigin();
			// Flattened so that height differences do not affect the cone test. A target standing
			// exactly at the origin counts as inside.
			to_target.y = 0f;
			if (to_target == Vector3.zero)
				return true;

			Vector3 forward = GetForward();
			// Angle is the full width of the cone, so 90 accepts targets within 45 degrees on
			// either side of forward.
			return Vector3.Angle(forward, to_target) <= actionData.Angle * 0.5f;
		}

		// 공격이 시작되는 위치 (붙어 있는 액션은 캐릭터 위치)
		protected virtual Vector3 GetOrigin()
		{
			if (IsAttached && owner != null)
				return owner.CachedTransform.position;

			return CachedTransform.position;
		}

		protected virtual Vector3 GetForward()
		{
			Vector3 forward = (IsAttached && owner != null) ? owner.CachedTransform.forward : CachedTransform.forward;
			forward.y = 0f;
			return forward;
		}

		/// <summary>
		/// 범위 안의 대상에게 허용된 횟수까지 어펙트를 겁니다.
		/// </summary>
		/// <returns>이번에 맞힌 대상 수</returns>
		protected int CheckHit(Vector3 center, float radius)
		{
			foundTargets.Clear();
			CollectTargets(center, radius, foundTargets);

			int allowed = GetAllowedHitCount();
			int hit_count = 0;

			for (int i = 0, max = foundTargets.Count; i < max; ++i)
			{
				MoveController hit = foundTargets[i];

				int count = 0;
				// A target not yet in the dictionary leaves count at 0.
				hitCounts.TryGetValue(hit, out count);
				if (count >= allowed)
					continue;

				// The count rises before ApplyAffect runs. A hit whose affect is not applied (dead
				// target, no affect data) still uses up one allowed hit.
				hitCounts[hit] = count + 1;

				if (ApplyAffect(hit))
				{
					++hit_count;
				}
			}

			return hit_count;
		}

		//---------------------------------------------------
		// 어펙트

		protected Vector3 GetAttackDirection(MoveController hit)
		{
			Vector3 dir;
			// Affects on the owner itself (ToMe) carry no direction.
			if (hit == owner)
			{
				dir = Vector3.zero;
			}
			else if (IsAttached || owner == null)
			{
				// Attached actions push hits away from the character, while detached ones push
				// along the object's own facing.
				dir = hit.CachedTransform.position - GetOrigin();
			}
			else
			{
				dir = CachedTransform.forward;
			}

			dir.y = 0f;
			// A zero vector is returned as zero rather than normalized.
			return (dir == Vector3.zero) ? Vector3.zero : dir.normalized;
		}

		protected bool ApplyAffect(MoveController hit)
		{
			if (affectData == null || hit == null || hit.HP == null || hit.HP.IsAlive == false)
				return false;

			Affect affect = CreateAffect();
			if (affect == null)
				return false;

			affect.Init(owner, hit, actionData.Type, affectData, GetAttackDirection(hit), false);
			hit.AddAffect(affect);

			GameObject affect_effect = affectData.GetEffectPrefab();
			if (affect_effect != null)
			{
				hit.CreateParticle(affect_effect.transform, affectData.EffectDummyName, false);
			}

			OnHitTarget(hit);

			return true;
		}

		// 어펙트 데이터의 타입 이름으로 ObjectFactory 에서 가져옵니다.
		Affect CreateAffect()
		{
			ObjectFactory factory = SingletonObject<ObjectFactory>.Instance;

			// The factory name is "Affect_" plus the AffectType. A type with no registered class
			// falls back to Affect_Damage.
			int type = factory.GetType(Util.AppendString("Affect_", affectData.Type.ToString()));
			if (type == (int)ObjectFactory.ObjectType.None)
			{
				type = (int)ObjectFactory.ObjectType.Affect_Damage;
			}

			return factory.Create(type) as Affect;
		}

		protected virtual void OnHitTarget(MoveController hit)
		{
		}

		//---------------------------------------------------
		// 이펙트

		void SpawnEffect()
		{
			GameObject prefab = actionData.GetEffectPrefab();
			if (prefab == null || owner == null)
				return;

			effect = Pools.SpawnParticle(owner, prefab, CachedTransform.position, CachedTransform.rotation);
			if (effect != null)
			{
				effect.SetActive(true);
				// Parented so the effect moves with the action object.
				effect.transform.parent = CachedTransform;
			}
		}

		void DespawnEffect()
		{
			if (effect == null)
				return;

			// Unparented before going back to the pool, so destroying this object does not take
			// the pooled effect with it.
			effect.transform.parent = null;
			Pools.Despawn(effect);
			effect = null;
		}

		//---------------------------------------------------
		// 종료

		// 다 끝나면 다음 액션을 이어서 실행합니다.
		protected void Finish()
		{
			if (isEnd)
				return;

			// Read before Destroy. This way the next action starts only after this one has
			// unregistered its animation action and released its effect.
			MoveController action_owner = owner;
			string next_action = (actionData != null) ? actionData.NextAction : string.Empty;

			Destroy();

			if (action_owner != null && string.IsNullOrEmpty(next_action) == false)
			{
				action_owner.PlayAction(next_action);
			}
		}

		public void Destroy()
		{
			if (isEnd)
				return;

			// Set first so that later Destroy or Finish calls, and any Update still pending,
			// return early.
			isEnd = true;

			if (IsAttached && owner != null && actionData != null)
			{
				owner.RemoveAniAction(actionData.Name);
			}

			DespawnEffect();

			hitCounts.Clear();

			Destroy(gameObject);
		}
	}
}
