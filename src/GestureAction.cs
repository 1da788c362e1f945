using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 제스처(도발 등) 동작에 붙는 범위 액션.
	/// </summary>
	public class GestureAction : ActionBase
	{
		protected override bool IsAttached
		{
			get { return true; }
		}

		protected override void OnStart()
		{
			if (actionData.Distance > 0f)
			{
				hitRadius = actionData.Distance;
			}
		}
	}
}
