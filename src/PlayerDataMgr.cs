using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 플레이어 레벨 테이블 (SystemData_Player)
	/// </summary>
	public class PlayerDataMgr
	{
		// 레벨, 데이터
		public Dictionary<int, SDataPlayer> dataList = new Dictionary<int, SDataPlayer>();

		public void Initialize(SDataPlayer[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Level] = data[i];
		}

		/// <summary>
		/// 레벨로 조회
		/// </summary>
		public SDataPlayer Find(int level)
		{
			SDataPlayer data = null;
			dataList.TryGetValue(level, out data);
			return data;
		}

		/// <summary>
		/// 누적 경험치로 레벨 조회 (Start_Exp 이상, End_Exp 미만)
		/// 마지막 레벨을 넘으면 마지막 레벨
		/// </summary>
		public SDataPlayer FindByExp(long exp)
		{
			SDataPlayer last = null;
			foreach (var data in dataList.Values)
			{
				if (exp >= data.Start_Exp && exp < data.End_Exp)
					return data;

				if (last == null || last.Level < data.Level)
					last = data;
			}

			if (last != null && exp < last.Start_Exp)
				return Find(1);

			return last;
		}
	}
}
