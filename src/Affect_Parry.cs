/*
 * Grants the target a temporary parry ability: Act takes a pooled Ability, sets Parry to 1 and
 * adds it to the target, and Stop removes it and refunds it to AbilityCalculator.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_Parry : Affect
	{
		Ability parry;

		public Affect_Parry() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			// Cleared so that a reused pooled instance does not carry the previous run's ability
			// into Stop.
			parry = null;

			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void Act()
		{
			parry = AbilityCalculator.GetAbilityVariable();
			parry.Parry = 1.0f;

			target.Ability.Add(parry);
		}

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_Parry)
			{
				ObjectPool<Affect_Parry>.Instance.Free(this);
			}

			base.Stop();

			target.Ability.Remove(parry);

			AbilityCalculator.RefundAbilityVariable(parry);
		}
	}
}
