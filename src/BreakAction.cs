using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 부위 파괴 공격 - 잡고 있는 부위의 주인에게만 어펙트를 건다.
	/// </summary>
	public class BreakAction : ActionBase
	{
		protected override bool IsAttached
		{
			get { return true; }
		}

		protected override void CollectTargets(Vector3 center, float radius, List<MoveController> targets)
		{
			if (target != null && target.HP != null && target.HP.IsAlive)
			{
				targets.Add(target);
			}
		}
	}
}
