/*
 * Heals a share of the target's max HP on each dot and shows the affect's effect on the target.
 * Dead targets get nothing. Example: maxHealth 800 and AttackRate 500 restore 40 per dot, so
 * NumDot 3 restores 120 over HoldTime.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// HP 회복 - 대상의 최대 HP 의 AttackRate(만분율) 만큼 회복한다.
	/// </summary>
	public class Affect_HPRecover : Affect
	{
		public Affect_HPRecover() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void Act()
		{
			if (target == null || target.HP == null || target.HP.IsAlive == false)
				return;

			float recover = target.HP.maxHealth * affectData.AttackRate * 0.0001f;
			target.HP.AddHP(recover);

			if (affectData.GetEffectPrefab() != null)
			{
				target.CreateParticle(affectData.GetEffectPrefab().transform, affectData.EffectDummyName, true);
			}
		}

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_HPRecover)
			{
				ObjectPool<Affect_HPRecover>.Instance.Free(this);
			}

			base.Stop();
		}
	}
}
