/*
 * A damage affect that deals a fixed 3% of the target's maximum health, for example 60 on 2000,
 * and returns to its own pool on Stop.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_SuddenDeath : Affect_Damage
	{
		public Affect_SuddenDeath() : base()
		{
		}

		override protected void CalculateDamage()
		{
			physicalDamage = target.HP.maxHealth * 0.03f;
		}

		//---------------------------------------------------

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_SuddenDeath)
			{
				ObjectPool<Affect_SuddenDeath>.Instance.Free(this);
			}

			base.Stop();
		}
	}
}
