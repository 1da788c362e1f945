using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 랜스를 든 동료의 애니메이션. 동료는 항상 AI 로 움직인다.
	/// </summary>
	public class LanceComradeAnimation : LancePlayerAnimation
	{
		public override void Reset()
		{
			base.Reset();

			SetAutoPlay();
		}
	}
}
