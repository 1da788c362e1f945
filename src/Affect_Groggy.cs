/*
 * Puts the target into groggy for the affect's HoldTime on each Act and releases it in Stop. With
 * NumDot above 1, MakeGroggy is called again on every dot. Missing affect data passes a duration
 * of zero.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 그로기(전투 불능) - HoldTime 동안 쓰러져 있다가, 끝나면 대상이 그로기에서 풀려난다.
	/// </summary>
	public class Affect_Groggy : Affect
	{
		public Affect_Groggy() : base()
		{
		}

		override public void Init(MoveController creator, MoveController target, ActionType action_type, SDataAffect affect_data, Vector3 attack_dir, bool is_remote)
		{
			base.Init(creator, target, action_type, affect_data, attack_dir, is_remote);
		}

		override protected void Act()
		{
			target.MakeGroggy((affectData != null) ? affectData.HoldTime : 0f);
		}

		override public void Stop()
		{
			if (GetObjectType() == (int)ObjectPoolType.Affect_Groggy)
			{
				ObjectPool<Affect_Groggy>.Instance.Free(this);
			}

			base.Stop();

			target.ReleaseGroggy();
		}
	}
}
