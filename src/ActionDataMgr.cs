using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 액션 테이블 (SystemData_Action): 플레이어(무기 타입별), 몬스터(리소스별)
	/// </summary>
	public class ActionDataMgr
	{
		// 키, 액션 목록
		private Dictionary<string, List<SDataAction>> dataList = new Dictionary<string, List<SDataAction>>();

		public void Initialize(SDataAction[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
			{
				SDataAction action = data[i];
				List<SDataAction> list = null;
				if (dataList.TryGetValue(action.Key, out list) == false)
				{
					list = new List<SDataAction>();
					dataList.Add(action.Key, list);
				}
				list.Add(action);
			}
		}

		public List<SDataAction> Find(string key)
		{
			List<SDataAction> list = null;
			if (key != null)
				dataList.TryGetValue(key, out list);
			return list;
		}

		/// <summary>
		/// 게임이 끝날 때 로드해둔 이펙트 프리팹을 놓아준다
		/// </summary>
		public void Clear()
		{
			foreach (var list in dataList.Values)
			{
				for (int i = 0; i < list.Count; i++)
					list[i].Clear();
			}
		}
	}
}
