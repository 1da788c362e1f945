/*
 * A damage affect based on a share of the target's max HP instead of the attacker's power. Act
 * skips the parry, evasion and guard steps of Affect_Damage and sends the result straight to
 * OnDamage. Stop also deactivates the target's Explosion abnormal. Example: maxHealth 1000 and
 * ExplosionRate 3000 give 300 damage and 300 groggy.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 폭발 상태이상 - 최대 HP 의 ExplosionRate 만큼 데미지를 주고 넘어뜨린다.
	/// </summary>
	public class Affect_Explosion : Affect_Damage
	{
		public Affect_Explosion() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void CalculateDamage()
		{
			physicalDamage = target.HP.maxHealth * affectData.ExplosionRate * 0.0001f;
			stabilityDamage = 0f;
			abnormalDamage = 0f;

			CalculateGroggy(physicalDamage);
		}

		// 폭발을 일으킨 쪽을 향합니다.
		override public Vector3 GetHitDirection()
		{
			if (creator != null && creator != target)
			{
				Vector3 dir = creator.CachedTransform.position - target.CachedTransform.position;
				dir.y = 0f;

				if (dir != Vector3.zero)
					return dir.normalized;
			}

			// Up is used when there is no creator, when the creator is the target, or when both
			// stand at the same spot.
			return Vector3.up;
		}

		override protected void Act()
		{
			if (target != null && target.HP.IsAlive)
			{
				CalculateDamage();
				target.OnDamage(this);
			}
		}

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_Explosion)
			{
				ObjectPool<Affect_Explosion>.Instance.Free(this);
			}

			base.Stop();

			if (target.Status != null)
			{
				Abnormal abnormal = target.Status.GetAbnormal(AbnormalType.Explosion);

				if (abnormal != null)
				{
					abnormal.DeActivate();
				}
			}
		}
	}
}
