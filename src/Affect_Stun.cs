/*
 * Stuns the target for HoldTime when it acts; Stop releases the stun and deactivates the target's
 * Stun abnormal status.
 */
using UnityEngine;

namespace Ire
{
	public class Affect_Stun : Affect
	{
		public Affect_Stun() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		protected override void Act()
		{
			target.MakeStun(affectData.HoldTime);
		}

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_Stun)
			{
				ObjectPool<Affect_Stun>.Instance.Free(this);
			}

			base.Stop();

			target.ReleaseStun();

			// Status may be null, so the abnormal lookup is skipped for targets without one.
			if (target.Status != null)
			{
				Abnormal abnormal = target.Status.GetAbnormal(AbnormalType.Stun);

				if (abnormal != null)
				{
					abnormal.DeActivate();
				}
			}
		}
	}
}
