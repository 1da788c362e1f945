/*
 * A damage affect whose computed physical damage is always zero; the rest of the damage flow comes
 * from Affect_Damage, and Stop returns the object to its own pool.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_KillMySelf : Affect_Damage
	{
		public Affect_KillMySelf() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void CalculateDamage()
		{
			// No groggy amount is calculated here, unlike the poison affect.
			physicalDamage = 0.0f;
		}

		//---------------------------------------------------

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_KillMySelf)
			{
				ObjectPool<Affect_KillMySelf>.Instance.Free(this);
			}

			base.Stop();
		}
	}
}
