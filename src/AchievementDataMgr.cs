using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 업적 테이블 (SystemData_Achievement): 한 인덱스에 단계별 여러 행
	/// </summary>
	public class AchievementDataMgr
	{
		private Dictionary<int, List<SDataAchievement>> dataList = new Dictionary<int, List<SDataAchievement>>();

		public void Initialize(SDataAchievement[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
			{
				List<SDataAchievement> list = null;
				if (dataList.TryGetValue(data[i].Index, out list) == false)
				{
					list = new List<SDataAchievement>();
					dataList.Add(data[i].Index, list);
				}
				list.Add(data[i]);
			}
		}

		/// <summary>
		/// 인덱스의 단계 목록 (없으면 빈 목록)
		/// </summary>
		public List<SDataAchievement> Find(int index)
		{
			List<SDataAchievement> list = null;
			if (dataList.TryGetValue(index, out list))
				return list;
			return new List<SDataAchievement>();
		}
	}
}
