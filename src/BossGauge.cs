using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 화면 위 보스 목록의 HP 게이지. (hp 가 보스 목록 토스트의 컨트롤)
	/// </summary>
	public class BossGauge : MonsterGauge
	{
		public override void InitGauge(MonsterController monster)
		{
			this.monster = monster;

			if (title != null)
			{
				title.Text = Util.LocalizedNameString(monster.MonsterIndex.ToString());
			}

			Refresh();
		}
	}
}
