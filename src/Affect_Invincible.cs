/*
 * Makes the target invincible for the affect data's HoldTime when it acts, and on Stop returns the
 * object to its own pool before the base cleanup.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_Invincible : Affect
	{
		public Affect_Invincible() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void Act()
		{
			target.Invincible(affectData.HoldTime);
		}

		override public void Stop()
		{
			// Only an object tagged with this pool type is freed here, so a subclass using another
			// pool type is not put into this pool.
			if (GetObjectType() == (int)ObjectPoolType.Affect_Invincible)
			{
				ObjectPool<Affect_Invincible>.Instance.Free(this);
			}

			base.Stop();
		}
	}
}
