using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 몬스터 데이터로 움직이는 아군 NPC (배우).
	/// 이름과 레벨은 스포너가 정하고, 정해진 팀(아군)을 유지하며 적 종족을 공격한다.
	/// </summary>
	public class ActorController : MonsterController
	{
		protected string actorName = string.Empty;
		protected int actorLevel = 1;

		public string Actor_Name
		{
			get { return actorName; }
		}

		public void SetCharacterInfo(string name, int level)
		{
			actorName = name;
			actorLevel = level;
		}

		public override void Reset()
		{
			base.Reset();

			if (playerHUD != null)
			{
				playerHUD.InitHP(this);
			}
		}

		protected override void SetAbility()
		{
			// 몬스터 데이터가 팀을 지우므로 스포너가 정한 팀을 지킵니다.
			TeamType team = teamType;

			base.SetAbility();

			if (team != TeamType.None)
			{
				teamType = team;
				gameObject.layer = LayerMask.NameToLayer("player");
			}

			level = actorLevel;
		}

		public override int GetHostileLayers()
		{
			if (teamType == TeamType.None)
			{
				return base.GetHostileLayers();
			}

			return 1 << LayerMask.NameToLayer("nightmare")
				| 1 << LayerMask.NameToLayer("fallen")
				| 1 << LayerMask.NameToLayer("giant")
				| 1 << LayerMask.NameToLayer("fairy");
		}
	}
}
