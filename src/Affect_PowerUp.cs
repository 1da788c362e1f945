/*
 * Raises the target's attack, element and abnormal power by a share of their current values
 * through a pooled Ability added in Act and removed and refunded in Stop.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_PowerUp : Affect
	{
		Ability powerUp;

		public Affect_PowerUp() : base()
		{

		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			powerUp = null;

			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		protected override void Act()
		{
			powerUp = AbilityCalculator.GetAbilityVariable();

			// AttackRate is in units of 0.01%, so 2000 gives a rate of 0.2 and an attack power of
			// 100 gains 20.
			float rate = affectData.AttackRate * 0.0001f;

			powerUp.AttackPower = target.Ability.AttackPower * rate;
			powerUp.ElementPower = target.Ability.ElementPower * rate;
			powerUp.AbnormalPower = target.Ability.AbnormalPower * rate;

			target.Ability.Add(powerUp);
		}

		public override void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_PowerUp)
			{
				ObjectPool<Affect_PowerUp>.Instance.Free(this);
			}

			base.Stop();

			target.Ability.Remove(powerUp);

			AbilityCalculator.RefundAbilityVariable(powerUp);
		}
	}
}
