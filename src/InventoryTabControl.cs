/*
 * Lists the player's owned items of one category as scrolling rows, narrowed to the Barracks'
 * chosen ItemType. Clicking a row selects that item in the Barracks. Select registers the tab with
 * the Barracks and rebuilds the list. SetScrollData then fills each row prefab's named children
 * from the items list. The equipped snapshot taken in SetList decides which rows show the Equip
 * mark.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 인벤토리(병영)의 분류 탭: 분류(itemCategory)와 병영의 필터(ItemType)에 맞는 아이템 목록
	/// 아이템을 누르면 병영에서 그 아이템을 고른다.
	/// </summary>
	public class InventoryTabControl : TabControl
	{
		public ItemCategory itemCategory;

		/// <summary>
		/// The field is static, so every instance of this tab shares one control list. GetControls
		/// hands it to the base class, and Unselect and Clear empty it.
		/// </summary>
		private static List<dfControl> controls = new List<dfControl>();

		private Barracks barracks;
		private List<InventoryData> items = new List<InventoryData>();
		private List<InventoryData> equipped;

		protected override List<dfControl> GetControls()
		{
			return controls;
		}

		protected override GameObject GetListPrefab()
		{
			return ResourcesMgr.LoadResource("UI/Camp/InventoryItem") as GameObject;
		}

		public override void Init()
		{
			// Barracks is looked up only the first time and reused on later Init calls.
			if (barracks == null)
			{
				barracks = FindObjectOfType<Barracks>();
			}

			base.Init();
		}

		public override void Select()
		{
			barracks.SetTabControl(this);

			SetList();
		}

		public override void Unselect()
		{
			Util.AllRemoveChildControl(panel);
			controls.Clear();
			items.Clear();
		}

		public override void Clear()
		{
			controls.Clear();
			items.Clear();

			base.Clear();
		}

		private void SetList()
		{
			Util.AllRemoveChildControl(panel);
			controls.Clear();

			items.Clear();
			// A null result from the inventory is treated as an empty list.
			List<InventoryData> owns = Player.Instance.InvenMgr.GetOwnItemsByCategory(itemCategory) ?? new List<InventoryData>();
			for (int i = 0, count = owns.Count; i < count; ++i)
			{
				// An ItemType of -1 means no filter, so every owned item of the category is
				// listed; otherwise only items whose table Type equals the filter are kept.
				if (barracks.ItemType != (ItemType)(-1))
				{
					SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(owns[i].item_index);
					if (data.Type != barracks.ItemType)
						continue;
				}
				items.Add(owns[i]);
			}

			// The snapshot is taken when the list is built, so Equip marks reflect the equipment
			// at that moment.
			equipped = Player.Instance.InvenMgr.GetEquippedItems();

			SetScrollList();
			panel.ScrollToTop();
		}

		protected override bool SetScrollData(int i, dfControl list)
		{
			// Returns false once the row index passes the filtered items; for example, row 5 when
			// only 5 items are listed.
			if (i >= items.Count)
				return false;

			InventoryData inven = items[i];
			SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
			Color32 color = Util.GetItemGradeColor(data.Grade);

			ButtonDataBinding binding = list.GetComponent<ButtonDataBinding>();
			if (binding != null)
			{
				binding.data = inven;
				binding.click_binding = barracks.SelectItem<object>;
			}

			for (int j = 0, count = list.Controls.Count; j < count; ++j)
			{
				dfControl control = list.Controls[j];
				switch (control.name)
				{
					case "Name":
						{
							dfLabel label = control as dfLabel;
							label.Text = Util.LocalizedNameString(data.Localize);
							label.Color = color;
						}
						break;
					case "Icon":
						(control as dfSprite).SpriteName = data.IconName;
						break;
					case "IconBack":
						(control as dfSprite).SpriteName = Util.GetItemRarityFrame(data.Rarity);
						break;
					case "Grade":
						{
							dfLabel label = control as dfLabel;
							label.Text = Util.GetItemGradeString(data.Grade, inven.transcendence_level);
							label.Color = color;
						}
						break;
					case "Count":
						// Only stackable items, those with MaxCount above 1, show a count, written
						// as x followed by the number.
						if (data.MaxCount > 1)
						{
							control.IsVisible = true;
							(control as dfLabel).Text = Util.AppendString('x', inven.item_count);
						}
						else
						{
							control.IsVisible = false;
						}
						break;
					case "Lock":
						control.IsVisible = inven.is_lock;
						break;
					case "Equip":
						control.IsVisible = equipped.Contains(inven);
						break;
				}
			}

			return true;
		}
	}
}
