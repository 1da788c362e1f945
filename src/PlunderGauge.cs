using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 약탈전 목표 석상의 HP 게이지. (보스 목록에 들어감)
	/// </summary>
	public class PlunderGauge : MonsterGauge
	{
		public void InitGauge(PlunderController stone)
		{
			monster = stone;

			if (title != null)
			{
				title.Text = Util.LocalizedNameString(stone.MonsterIndex.ToString());
			}

			Refresh();
		}
	}
}
