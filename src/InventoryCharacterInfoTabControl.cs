using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 병영의 능력치 탭: 고른 아이템으로 바꿔 입었을 때의 능력치를 지금과 비교해 보여준다.
	/// </summary>
	public class InventoryCharacterInfoTabControl : PlayerCharacterInfoTabControl
	{
		public void SetInformation(InventoryData item)
		{
			List<InventoryData> equipped = Player.Instance.InvenMgr.GetEquippedItems();
			List<InventoryData> changed = new List<InventoryData>(equipped);

			SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
			EquipSlot slot = data.Type.GetEquipSlot();
			if (slot != EquipSlot.None)
			{
				changed.RemoveAll(x => SystemDataMgr.Instance.ItemMgr.Find(x.item_index).Type.GetEquipSlot() == slot);
				changed.Add(item);
			}

			SetValues(changed, equipped);
		}
	}
}
