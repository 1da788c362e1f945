using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 어펙트(피격 효과) 테이블 (SystemData_Affect)
	/// </summary>
	public class AffectDataMgr
	{
		private Dictionary<string, SDataAffect> dataList = new Dictionary<string, SDataAffect>();

		public void Initialize(SDataAffect[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Name] = data[i];
		}

		public SDataAffect Find(string name)
		{
			SDataAffect data = null;
			// A null name returns null without touching the dictionary.
			if (name != null)
				dataList.TryGetValue(name, out data);
			return data;
		}

		/// <summary>
		/// 게임이 끝날 때 로드해둔 이펙트 프리팹을 놓아준다
		/// </summary>
		public void Clear()
		{
			foreach (var data in dataList.Values)
				data.Clear();
		}
	}
}
