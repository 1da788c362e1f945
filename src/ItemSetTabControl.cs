/*
 * Browses the player's equipment presets. Select pushes the current index to the inventory manager
 * and the Barracks, and Unselect resets both to -1. NextPreset and PreviousPreset wrap the index
 * around PresetCount and reselect. SetPreset shows the preset name and one icon for each child of
 * slots whose name parses as an EquipSlot.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 병영의 장비 세트(프리셋) 탭: 고른 세트의 슬롯별 아이템을 보여준다.
	/// 이 탭이 열려 있는 동안 아이템 정보의 세트 버튼으로 세트를 바꿀 수 있다.
	/// </summary>
	public class ItemSetTabControl : TabControl
	{
		public dfLabel presetName;
		public dfControl slots;		// 자식 이름이 EquipSlot

		private Barracks barracks;
		private int slot = 0;

		public override void Wake()
		{
			base.Wake();
			barracks = FindObjectOfType<Barracks>();
		}

		public override void Select()
		{
			Player.Instance.InvenMgr.preset = slot;
			barracks.SelectItemSetTab(slot);

			SetPreset();
		}

		public override void Unselect()
		{
			Player.Instance.InvenMgr.preset = -1;
			barracks.SelectItemSetTab(-1);
		}

		public override void Clear()
		{
		}

		public void NextPreset()
		{
			int count = Player.Instance.InvenMgr.PresetCount;
			if (count == 0)
				return;

			// Wraps forward: with 3 presets, slot 2 becomes 0.
			slot = (slot + 1) % count;
			Select();
		}

		public void PreviousPreset()
		{
			int count = Player.Instance.InvenMgr.PresetCount;
			if (count == 0)
				return;

			// Adding count before the modulo keeps the result non-negative: with 3 presets, slot 0
			// becomes (0 + 3 - 1) % 3 = 2.
			slot = (slot + count - 1) % count;
			Select();
		}

		/// <summary>
		/// 고른 세트의 아이템을 슬롯마다 보여준다.
		/// </summary>
		public void SetPreset()
		{
			// An index beyond PresetCount gives no set, so the default preset name is shown and
			// every slot icon is hidden.
			ItemSet set = slot < Player.Instance.InvenMgr.PresetCount ? Player.Instance.InvenMgr.GetPreset(slot) : null;

			presetName.Text = set != null ? set.GetName() : Util.LocalizedNameString("DEFAULTPRESET");

			for (int i = 0, count = slots.Controls.Count; i < count; ++i)
			{
				dfControl control = slots.Controls[i];
				if (System.Enum.IsDefined(typeof(EquipSlot), control.name) == false)
					continue;

				EquipSlot equip_slot = (EquipSlot)System.Enum.Parse(typeof(EquipSlot), control.name);
				InventoryData item = set != null ? set.GetItem(equip_slot) : null;

				dfSprite icon = control as dfSprite;
				if (icon == null)
					icon = control.GetComponentInChildren<dfSprite>();
				if (icon == null)
					continue;

				if (item != null)
				{
					icon.IsVisible = true;
					icon.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(item.item_index).IconName;
				}
				else
				{
					icon.IsVisible = false;
				}
			}
		}
	}
}
