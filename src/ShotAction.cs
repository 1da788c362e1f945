/*
 * Flies a projectile straight along its forward axis and ends it at the first hit or when its
 * lifetime runs out. OnStart resets state, optionally turns toward the target and picks the
 * lifetime. Each UpdateAction moves the projectile, then checks for hits at the new position.
 * OnProjectileHit stops movement and schedules Finish, and IsExpired stays false after a hit so
 * that schedule decides the end.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 앞으로 곧게 날아가는 발사체. 처음 닿은 대상을 맞히면 끝난다.
	/// Speed 로 Distance 만큼 날아가며 (HoldTime 이 있으면 그 시간까지), Aim 이면 대상을 향해 쏜다.
	/// </summary>
	public class ShotAction : ActionBase
	{
		/// <summary>
		/// Lifetime in seconds when neither HoldTime nor a positive Speed and Distance is set.
		/// </summary>
		const float DEFAULT_LIFE_TIME = 5f;

		protected float lifeTime;
		protected float movedDistance;
		protected bool isHit;

		protected override void OnStart()
		{
			movedDistance = 0f;
			isHit = false;

			if (actionData.Aim && target != null)
			{
				LookAt(target.GetCenter());
			}

			if (actionData.HoldTime > 0f)
			{
				// HoldTime wins over Distance whenever it is positive.
				lifeTime = actionData.HoldTime;
			}
			else if (actionData.Speed > 0f && actionData.Distance > 0f)
			{
				// Time needed to cover Distance; for example, Distance 20 at Speed 10 gives 2
				// seconds.
				lifeTime = actionData.Distance / actionData.Speed;
			}
			else
			{
				lifeTime = DEFAULT_LIFE_TIME;
			}
		}

		protected void LookAt(Vector3 pos)
		{
			Vector3 dir = pos - CachedTransform.position;
			// A zero direction cannot be normalized, so the facing is left unchanged when the
			// point is the projectile's own position.
			if (dir != Vector3.zero)
			{
				CachedTransform.forward = dir.normalized;
			}
		}

		protected override void UpdateAction(float delta_time)
		{
			if (isHit)
				return;

			Move(delta_time);

			if (CheckHit(CachedTransform.position, hitRadius) > 0)
			{
				OnProjectileHit();
			}
		}

		protected virtual void Move(float delta_time)
		{
			float step = actionData.Speed * delta_time;
			CachedTransform.position += CachedTransform.forward * step;
			movedDistance += step;
		}

		// 발사체는 처음 맞힌 대상에서 멈춥니다.
		protected override void CollectTargets(Vector3 center, float radius, System.Collections.Generic.List<MoveController> targets)
		{
			base.CollectTargets(center, radius, targets);

			// Zero or one target passes through unchanged; otherwise only the target whose center
			// is nearest (by squared distance) remains.
			if (targets.Count > 1)
			{
				MoveController nearest = targets[0];
				float nearest_dist = (nearest.GetCenter() - center).sqrMagnitude;
				for (int i = 1, max = targets.Count; i < max; ++i)
				{
					float dist = (targets[i].GetCenter() - center).sqrMagnitude;
					if (dist < nearest_dist)
					{
						nearest = targets[i];
						nearest_dist = dist;
					}
				}

				targets.Clear();
				targets.Add(nearest);
			}
		}

		// 맞힌 뒤 Stick 시간 동안 박혀 있다가 끝납니다.
		protected void OnProjectileHit()
		{
			isHit = true;

			if (actionData.Stick > 0f)
			{
				Invoke("Finish", actionData.Stick);
			}
			else
			{
				Finish();
			}
		}

		protected override bool IsExpired()
		{
			// After a hit the lifetime no longer applies, so a Stick delay always runs to its end.
			if (isHit)
				return false;

			return elapsedTime >= lifeTime;
		}
	}
}
