using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 약탈전의 목표 석상. 방어자(마더)가 쓰러질 때마다 보호막이 하나씩 깨지고,
	/// 보호막이 모두 깨져야 데미지를 받는다.
	/// </summary>
	public class PlunderController : SealStoneController
	{
		const int MAX_SHIELD = 3;

		protected int shield;

		public override void Reset()
		{
			base.Reset();

			shield = MAX_SHIELD;
			RefreshShields();

			if (playerHUD != null)
			{
				playerHUD.InitHP(this);
			}
		}

		// 방어자가 쓰러짐
		public void OnShieldDamage()
		{
			if (shield <= 0)
				return;

			--shield;
			RefreshShields();
		}

		void RefreshShields()
		{
			PlunderHUD hud = playerHUD as PlunderHUD;
			if (hud != null)
			{
				hud.SetShields(shield);
			}
		}

		public override void OnDamage(Affect_Damage affect)
		{
			// 보호막이 남아 있으면 막아냅니다.
			if (shield > 0)
				return;

			base.OnDamage(affect);
		}
	}
}
