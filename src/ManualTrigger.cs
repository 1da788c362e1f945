using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 튜토리얼용 트리거. 플레이어가 처음 들어왔을 때 한 번만 게임 매니저의 튜토리얼 진입을 알린다.
	/// </summary>
	[RequireComponent(typeof(Collider))]
	public class ManualTrigger : Trigger
	{
		bool triggered = false;

		protected override bool OnTriggerEnter(Collider collider)
		{
			if (triggered)
				return false;

			if (base.OnTriggerEnter(collider) == false)
				return false;

			triggered = true;

			GameMgr gm = Util.GetGameManager();
			if (gm != null)
			{
				gm.OnTutorialTriggerEnter();
			}

			return true;
		}
	}
}
