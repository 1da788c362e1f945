/*
 * Raises the target's defense for the affect's duration. The first Act builds an Ability holding
 * the target's DefensePower times DefenseRate/10000 and adds it to the target. Stop removes it and
 * returns it to AbilityCalculator. Example: defense 200 with rate 2500 adds 50.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 방어력 증가 - HoldTime 동안 방어력이 DefenseRate(만분율) 만큼 오른다.
	/// </summary>
	public class Affect_DefenseUp : Affect
	{
		Ability defenseUp;

		public Affect_DefenseUp() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			// Cleared before base.Init, so a reused instance cannot remove a bonus left from its
			// last use.
			defenseUp = null;

			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		protected override void Act()
		{
			// Later dots do nothing, so a NumDot above 1 does not stack the bonus.
			if (defenseUp != null)
				return;

			defenseUp = AbilityCalculator.GetAbilityVariable();

			float rate = affectData.DefenseRate * 0.0001f;

			defenseUp.DefensePower = target.Ability.DefensePower * rate;

			target.Ability.Add(defenseUp);
		}

		public override void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_DefenseUp)
			{
				ObjectPool<Affect_DefenseUp>.Instance.Free(this);
			}

			base.Stop();

			if (defenseUp != null)
			{
				target.Ability.Remove(defenseUp);

				AbilityCalculator.RefundAbilityVariable(defenseUp);
				defenseUp = null;
			}
		}
	}
}
