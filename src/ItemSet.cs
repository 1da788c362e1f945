/*
 * Stores a named equipment loadout as a map from equipment slot to inventory serial, resolving
 * serials to items through the player's inventory on each read.
 */
using System;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class ItemSet
	{
		private string title = string.Empty;
		/// <summary>
		/// Holds at most one serial per slot.
		/// </summary>
		Dictionary<EquipSlot, long> set = new Dictionary<EquipSlot, long>();

		public ItemSet(string name, List<InventoryData> items)
		{
			title = name;
			
			if (null != items)
				ChangeAll(items);
		}
		
		public void ChangeName(string name)
		{
			title = name;
		}

		public string GetName()
		{
			return title;
		}
		
		public InventoryData GetItem(EquipSlot slot)
		{
			long inven_sn = 0L;
			// A missing slot leaves the serial at 0, and that 0 is still passed to the inventory
			// lookup.
			set.TryGetValue(slot, out inven_sn);
			return Player.Instance.InvenMgr.FindEquipmentItem(inven_sn);
		}

		public List<InventoryData> GetItems()
		{
			List<InventoryData> items = new List<InventoryData>();
			
			var Enumerator = set.Values.GetEnumerator();
			while (Enumerator.MoveNext())
			{
				// Serials the inventory no longer finds are dropped from the result.
				InventoryData item = Player.Instance.InvenMgr.FindEquipmentItem(Enumerator.Current);
				if (null != item)
				{
					items.Add(item);
				}
			}

			return items;
		}
		
		public void ChangeAll(List<InventoryData> items)
		{
			set.Clear();
			
			for (int i = 0, max = items.Count; i < max; ++i)
			{
				InventoryData item = items[i];
				
				SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
				EquipSlot slot = item_data.Type.GetEquipSlot();
				// When two items map to the same slot, the first one in the list wins.
				if (set.ContainsKey(slot))
					continue;
				
				set.Add(slot, item.inven_sn);
			}
		}
		
		public void ChangeSet(EquipSlot slot, InventoryData item)
		{		
			if (true == set.ContainsKey(slot))
			{
				// Overwrites an existing entry, unlike ChangeAll, which keeps the first.
				set[slot] = item.inven_sn;
			}
			else
			{
				set.Add(slot, item.inven_sn);
			}
		}
	}
}
