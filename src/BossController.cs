using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 보스 몬스터. HUD 에 보스 게이지를 만들고, 보스의 액션/죽음/퇴장을 게임 매니저에 알린다.
	/// (프롤로그, 엔딩은 보스가 퇴장해야 끝난다)
	/// </summary>
	public class BossController : MonsterController
	{
		// 게임 매니저에 죽음을 알렸는지 (스스로 죽은 경우는 알리지 않음)
		bool isBossDie = false;

		public override void Reset()
		{
			isBossDie = false;

			base.Reset();

			if (playerHUD != null)
			{
				playerHUD.InitHP(this);
			}
		}

		public override ActionBase CreateAction(SDataAction action_data)
		{
			if (hp.IsAlive == false || action_data == null)
				return null;

			if (gm != null)
			{
				gm.OnMonsterCreateAction(this, action_data);
			}

			return base.CreateAction(action_data);
		}

		public override void OnDie(Affect_Damage affect)
		{
			base.OnDie(affect);

			if (affect is Affect_KillMySelf)
				return;

			isBossDie = true;

			if (gm != null)
			{
				gm.OnBossDie();
			}
		}

		protected override void OnEnd()
		{
			base.OnEnd();

			if (isBossDie == false)
				return;

			isBossDie = false;

			if (gm != null)
			{
				gm.OnBossEnd();
			}
		}
	}
}
