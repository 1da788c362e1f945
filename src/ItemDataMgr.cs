using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 아이템 테이블 (SystemData_Item)
	/// </summary>
	public class ItemDataMgr
	{
		public Dictionary<int, SDataItem> dataList = new Dictionary<int, SDataItem>();

		public void Initialize(SDataItem[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		/// <summary>
		/// 인덱스로 아이템 조회
		/// </summary>
		/// <param name="index">아이템 인덱스</param>
		/// <param name="can_missing">없을 수도 있는 인덱스(드랍 목록 등)면 true: 없어도 에러 로그를 남기지 않는다</param>
		public SDataItem Find(int index, bool can_missing = false)
		{
			SDataItem item = null;
			if (dataList.TryGetValue(index, out item))
				return item;

			if (can_missing == false)
				Debug.LogWarning(Util.AppendString("ItemMgr: not found item ", index));
			return null;
		}

		/// <summary>
		/// 같은 그룹의 아이템 목록
		/// </summary>
		public List<SDataItem> FindByGroup(string group)
		{
			List<SDataItem> result = new List<SDataItem>();
			foreach (var item in dataList.Values)
			{
				if (string.Equals(item.Group, group))
					result.Add(item);
			}
			return result;
		}

		/// <summary>
		/// 같은 그룹 중 해당 카테고리의 아이템 목록
		/// </summary>
		public List<SDataItem> FindByGroup(string group, ItemCategory category)
		{
			List<SDataItem> result = new List<SDataItem>();
			foreach (var item in dataList.Values)
			{
				if (string.Equals(item.Group, group) && item.Category == category)
					result.Add(item);
			}
			return result;
		}

		/// <summary>
		/// 해당 타입의 아이템 목록
		/// </summary>
		public List<SDataItem> FindByType(ItemType type)
		{
			List<SDataItem> result = new List<SDataItem>();
			foreach (var item in dataList.Values)
			{
				if (item.Type == type)
					result.Add(item);
			}
			return result;
		}
	}
}
