/*
 * An attack that applies its affects only to the grabbed target. It stays attached, and
 * CollectTargets ignores the center and radius and adds only the held target, and only if it is
 * alive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 후잡기 공격 - 붙잡은 대상에게만 어펙트를 건다.
	/// </summary>
	public class BackAction : ActionBase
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
