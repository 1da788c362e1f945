using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 버튼의 재사용 대기시간 표시. 대기 중에는 스프라이트가 차오르고, 끝나면 다시 쓸 수 있다.
	/// 시작할 때 자신의 명령으로 PlayerHUD 에 등록한다.
	/// </summary>
	public class Cooltime : MonoBehaviour
	{
		public Command command = Command.None;
		public dfSprite cover;

		float coolTime = 0f;
		float remainTime = 0f;

		void Start()
		{
			if (PlayerHUD.Instance != null)
			{
				PlayerHUD.Instance.SetCooltime(command, this);
			}

			Reset();
		}

		public void Play(float time)
		{
			coolTime = time;
			remainTime = time;

			UpdateCover();
		}

		// 쓸 수 있으면 true
		public bool Check()
		{
			return remainTime <= 0f;
		}

		public void Reset()
		{
			coolTime = 0f;
			remainTime = 0f;

			UpdateCover();
		}

		void Update()
		{
			if (remainTime <= 0f)
				return;

			remainTime = Mathf.Max(0f, remainTime - Time.deltaTime);

			UpdateCover();
		}

		void UpdateCover()
		{
			if (cover == null)
				return;

			cover.IsVisible = remainTime > 0f;
			cover.FillAmount = (coolTime > 0f) ? remainTime / coolTime : 0f;
		}
	}
}
