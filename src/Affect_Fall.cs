/*
 * Deals the target's whole maxHealth as damage, with no stability, abnormal or groggy value. Act
 * calls OnDamage directly, bypassing parry, evasion and guard. The hit direction is always
 * straight down.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 낙사 - 높은 곳에서 떨어지면 남은 HP 를 모두 잃는다. 회피/방어할 수 없다.
	/// </summary>
	public class Affect_Fall : Affect_Damage
	{
		public Affect_Fall() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void CalculateDamage()
		{
			// The amount comes from maxHealth, so it does not depend on how much HP remains.
			physicalDamage = target.HP.maxHealth;
			stabilityDamage = 0f;
			abnormalDamage = 0f;
			groggyDamage = 0f;
		}

		override public Vector3 GetHitDirection()
		{
			return Vector3.down;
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
			if (GetObjectType() == (int)ObjectPoolType.Affect_Fall)
			{
				ObjectPool<Affect_Fall>.Instance.Free(this);
			}

			base.Stop();
		}
	}
}
