using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 스킬 버튼. 누르면 스킬(차지)을 시작하고, 차지 중에 떼면 스킬을 발사한다.
	/// 차지 단계는 steps 스프라이트로 보여준다.
	/// </summary>
	public class VirtualSkill : VirtualAttack
	{
		public dfControl stepPanel;
		public dfSprite[] steps;

		bool charging = false;

		protected override void Init()
		{
			if (command == Command.None)
			{
				command = Command.Skill1;
			}

			PlayerHUD.Instance.SetSkillButton(this);

			HideStep();
		}

		protected override void OnUp(Vector2 pos)
		{
			// 차지 중에 떼면 발사
			if (charging)
			{
				binding.Attack(command);
			}
		}

		public void StartStep()
		{
			charging = true;

			if (stepPanel != null)
			{
				stepPanel.IsVisible = true;
			}

			VisibleStep(0);
		}

		public void VisibleStep(int step)
		{
			if (steps == null)
				return;

			for (int i = 0; i < steps.Length; ++i)
			{
				if (steps[i] != null)
				{
					steps[i].IsVisible = i < step;
				}
			}
		}

		public void EndStep()
		{
			charging = false;
		}

		public void HideStep()
		{
			charging = false;

			VisibleStep(0);

			if (stepPanel != null)
			{
				stepPanel.IsVisible = false;
			}
		}
	}
}
