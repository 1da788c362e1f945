/*
 * Indexes the bonus-passive upgrade rows by their SkillPoint, so finding a row takes one
 * dictionary lookup.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 보너스 패시브 강화 테이블 (SystemData_BonusPassiveUpgrade): 현재 스킬 포인트로 찾는다
	/// </summary>
	public class UpgradeBonusPassiveDataMgr
	{
		private Dictionary<int, SDataBonusPassiveUpgrade> dataList = new Dictionary<int, SDataBonusPassiveUpgrade>();

		public void Initialize(SDataBonusPassiveUpgrade[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].SkillPoint] = data[i];
		}

		public SDataBonusPassiveUpgrade Find(int skill_point)
		{
			SDataBonusPassiveUpgrade data = null;
			// A missing key leaves data null, so callers get null rather than an exception.
			dataList.TryGetValue(skill_point, out data);
			return data;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
