/*
 * Builds a pooled Ability from the target's current attack and element power scaled by WeakRate,
 * passes it to the target's Ability.Remove in Act and Ability.Add in Stop, then refunds it and
 * deactivates the Weak abnormal status.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_Weak : Affect
	{
		Ability weaken;

		public Affect_Weak()
			: base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			weaken = null;

			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void Act()
		{
			weaken = AbilityCalculator.GetAbilityVariable();

			// WeakRate uses 0.01% units: 1500 gives a rate of 0.15, so an attack power of 200
			// yields 30.
			float rate = affectData.WeakRate * 0.0001f;

			weaken.AttackPower = target.Ability.AttackPower * rate;
			weaken.ElementPower = target.Ability.ElementPower * rate;

			target.Ability.Remove(weaken);
		}

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_Weak)
			{
				ObjectPool<Affect_Weak>.Instance.Free(this);
			}

			base.Stop();

			target.Ability.Add(weaken);

			AbilityCalculator.RefundAbilityVariable(weaken);

			if (target.Status != null)
			{
				Abnormal abnormal = target.Status.GetAbnormal(AbnormalType.Weak);

				if (abnormal != null)
				{
					abnormal.DeActivate();
				}
			}
		}
	}
}
