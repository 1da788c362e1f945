using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 바닥에 깔리는 장판 - 생긴 자리에 머물며 HoldTime 동안 위에 있는 대상을 NumDot 번 때린다.
	/// </summary>
	public class FloorAction : ActionBase
	{
		protected override void OnStart()
		{
			CachedTransform.position = Util.GetGroundContact(CachedTransform.position);

			Vector3 forward = CachedTransform.forward;
			forward.y = 0f;
			if (forward != Vector3.zero)
			{
				CachedTransform.forward = forward;
			}

			if (actionData.Distance > 0f)
			{
				hitRadius = actionData.Distance;
			}
		}
	}
}
