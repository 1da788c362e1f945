/*
 * Deals damage proportional to the target's maximum health with a straight-up hit direction, and
 * on Stop also deactivates the target's Poison abnormal status.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_Poison : Affect_Damage
	{
		public Affect_Poison() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void CalculateDamage()
		{
			// PoisonRate is scaled by 0.0001, so a rate of 50 on 1000 max health gives 1000 * 50 *
			// 0.0001 = 5 damage per act.
			physicalDamage = target.HP.maxHealth * affectData.PoisonRate * 0.0001f;

			CalculateGroggy(physicalDamage);
		}

		override public Vector3 GetHitDirection()
		{
			return Vector3.up;
		}

		override protected void Act()
		{
			// Damage is recomputed on each Act, so a change to max health shows up on the next
			// one.
			if (target != null)
			{
				CalculateDamage();
				target.OnDamage(this);
			}
		}

		public override void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_Poison)
			{
				ObjectPool<Affect_Poison>.Instance.Free(this);
			}

			base.Stop();

			if (target.Status != null)
			{
				Abnormal abnormal = target.Status.GetAbnormal(AbnormalType.Poison);

				if (abnormal != null)
				{
					abnormal.DeActivate();
				}
			}
		}
	}
}
