using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 컨트롤에 붙어 처음 보일 때 트윈을 차례로 돌린다.
	/// inits: 처음 모습으로 되돌리는 트윈, starts: 그 다음 보여 주는 트윈.
	/// 비워 두면(null) 아무것도 돌리지 않는다.
	/// </summary>
	public class TweenBinding : MonoBehaviour
	{
		public dfTweenPlayableBase[] inits;
		public dfTweenPlayableBase[] starts;

		void Start()
		{
			Play(inits);
			Play(starts);
		}

		private void Play(dfTweenPlayableBase[] tweens)
		{
			if (tweens == null)
				return;

			for (int i = 0; i < tweens.Length; ++i)
			{
				if (tweens[i] != null)
					tweens[i].Play();
			}
		}
	}
}
