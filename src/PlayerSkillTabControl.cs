/*
 * Collects skill points from the player's equipment into the inherited skills_point and rebuilds
 * the skill list panel from them. Select shows current gear. SetPreviewSkills takes an inventory
 * entry or an item row and shows the points as if that item were worn in place of the matching
 * equipped piece. ResetSkills returns to current gear. Each rebuild clears the panel's children
 * and the static control list before SetScrollList refills them.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 플레이어 스킬 탭: 장비에서 오는 스킬 점수를 보여주고, 고른 아이템으로 바꿔 입었을 때를 미리 본다.
	/// </summary>
	public class PlayerSkillTabControl : SkillTabControl
	{
		public SkillType[] skillTypes;		// 이 탭에 보일 스킬

		/// <summary>
		/// Static, so every instance of this tab shares one list; Unselect and Refresh clear it
		/// together with the panel.
		/// </summary>
		private static List<dfControl> controls = new List<dfControl>();

		protected override List<dfControl> GetControls()
		{
			return controls;
		}

		public override void Select()
		{
			skills = skillTypes;

			SetPoints(null, null);
			Refresh();
		}

		public override void Unselect()
		{
			Util.AllRemoveChildControl(panel);
			controls.Clear();
		}

		public void SetPreviewSkills<T>(T item)
		{
			InventoryData inven = item as InventoryData;
			// An inventory entry is resolved to its item row by item_index. Otherwise the argument
			// is taken as an SDataItem, and any other type gives null, which shows current gear.
			SDataItem data = inven != null ? SystemDataMgr.Instance.ItemMgr.Find(inven.item_index) : item as SDataItem;

			SetPoints(data, inven);
			Refresh();
		}

		public void ResetSkills()
		{
			SetPoints(null, null);
			Refresh();
		}

		// 장비(고른 아이템이 있으면 같은 자리를 그것으로 바꿔)의 스킬 점수를 모은다.
		private void SetPoints(SDataItem preview, InventoryData preview_inven)
		{
			skills_point.Clear();

			bool replaced = false;
			List<InventoryData> equipped = Player.Instance.InvenMgr.GetEquippedItems();
			for (int i = 0, count = equipped.Count; i < count; ++i)
			{
				InventoryData equip = equipped[i];

				if (preview != null)
				{
					SDataItem equip_data = SystemDataMgr.Instance.ItemMgr.Find(equip.item_index);
					// An equipped piece counts as replaced when both items are NORMAL category or
					// share a Type. Each matching piece is left out, and the preview's points are
					// added in its place.
					if ((equip_data.Category == ItemCategory.NORMAL && preview.Category == ItemCategory.NORMAL) || equip_data.Type == preview.Type)
					{
						replaced = true;
						AddPoints(preview, preview_inven);
						continue;
					}
				}

				AbilityCalculator.GetSkillPoint(equip, ref skills_point);
			}

			// No equipped piece matched, for example when the slot is empty, so the preview's
			// points are added on top of the current gear.
			if (preview != null && replaced == false)
				AddPoints(preview, preview_inven);
		}

		private void AddPoints(SDataItem preview, InventoryData preview_inven)
		{
			// Uses the inventory-entry overload when an entry was given, else the item-row
			// overload.
			if (preview_inven != null)
				AbilityCalculator.GetSkillPoint(preview_inven, ref skills_point);
			else
				AbilityCalculator.GetSkillPoint(preview, ref skills_point);
		}

		private void Refresh()
		{
			// skills is set by Select; before that, nothing is drawn.
			if (skills == null)
				return;

			Util.AllRemoveChildControl(panel);
			controls.Clear();

			SetScrollList();
		}
	}
}
