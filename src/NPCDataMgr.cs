/*
 * Keeps NPC rows keyed by Index, where a repeated Index keeps the last row. GetNPCItems turns an
 * NPC's equipment slot indices into item rows through the item table.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// NPC 테이블 (SystemData_NPC)
	/// </summary>
	public class NPCDataMgr
	{
		private Dictionary<int, SDataNPC> dataList = new Dictionary<int, SDataNPC>();

		public void Initialize(SDataNPC[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		public SDataNPC Find(int index)
		{
			SDataNPC data = null;
			dataList.TryGetValue(index, out data);
			return data;
		}

		/// <summary>
		/// NPC가 입고 있는 장비 아이템 목록
		/// </summary>
		public List<SDataItem> GetNPCItems(int index)
		{
			SDataNPC npc = Find(index);
			// An unknown NPC gives null, whereas a known NPC with no gear gives an empty list.
			if (npc == null)
				return null;

			List<SDataItem> items = new List<SDataItem>();
			// Slots are read in weapon, head, upper, lower, gloves, boots order. A 0 means an
			// empty slot and is skipped, and indices the item table cannot find are dropped, so
			// the list can hold fewer than six items.
			int[] parts = { npc.Weapon, npc.Head, npc.Upper, npc.Lower, npc.Gloves, npc.Boots };
			for (int i = 0; i < parts.Length; i++)
			{
				if (parts[i] == 0)
					continue;

				SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(parts[i], true);
				if (item != null)
					items.Add(item);
			}
			return items;
		}
	}
}
