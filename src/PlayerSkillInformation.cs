/*
 * Fills the points panel of a skill view with the skill points each equipment slot gives toward
 * the selected skill. If a candidate item has been set through SetData, it stands in for the
 * equipped item of every slot where both items are NORMAL category or share a Type, so the rows
 * preview equipping it. SetData accepts either an inventory entry or a static item record, and
 * then redraws. Nothing is drawn until SelectSkill has supplied a skill.
 */
using BMNet;
using UnityEngine;

namespace Ire
{
	public class PlayerSkillInformation : SkillInformation
	{
		private InventoryData item = null;

		public PlayerSkillInformation() { }

		public override void SetData<T>(T data)
		{
			if (data.GetType() == typeof(InventoryData))
			{
				item = data as InventoryData;
			}
			else
			{
				// A static record is wrapped in a fresh InventoryData carrying only its
				// item_index, so points are computed from that index alone.
				var _itemData = data as SDataItem;
				item = new InventoryData();
				item.item_index = _itemData.Index;
			}

			SetInformation();
		}

		public override void SetInformation()
		{
			if (skill == null) return;

			var _totalPoint = 0;
			for (int i = 0, size = points.Controls.Count; i < size; i++)
			{
				var _control = points.Controls[i];
				var _labels = _control.GetComponentsInChildren<dfLabel>();

				var _point = 0;
				// Every child row of points must be named exactly after an EquipSlot member,
				// because Enum.Parse throws on any other name.
				var _slot = (EquipSlot)System.Enum.Parse(typeof(EquipSlot), _control.name);
				var _equip = Player.Instance.InvenMgr.GetEquippedItem(_slot);

				// An empty slot shows 0 even when a candidate item is set, since the substitution
				// only happens inside this branch.
				if (_equip != null)
				{
					if (item != null)
					{
						var _equipData = SystemDataMgr.Instance.ItemMgr.Find(_equip.item_index);
						var _itemData = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);

						// For example, a NORMAL candidate replaces a NORMAL equipped item
						// regardless of Type, while other categories need matching Types.
						if ((_equipData.Category == ItemCategory.NORMAL && _itemData.Category == ItemCategory.NORMAL) ||
							_equipData.Type == _itemData.Type)
						{
							_equip = item;
						}
					}

					var _points = new System.Collections.Generic.Dictionary<SkillType, int>();
					AbilityCalculator.GetSkillPoint(_equip, ref _points);

					// When the item grants nothing for this skill type, TryGetValue leaves _point
					// at 0.
					_points.TryGetValue(skill.Type, out _point);
				}

				for (int j = 0, length = _labels.Length; j < length; j++)
				{
					var _label = _labels[j];
					var _lableName = _label.name;

					switch (_lableName)
					{
						case "Type": _label.Text = Util.LocalizedNameString(_slot.ToString().ToUpper()); break;
						case "Value": _label.Text = _point.ToString(); break; //skill point
					}
				}

				_totalPoint += _point;
			}

			{
				// These header labels depend only on the skill, not on the rows.
				type.Text = Util.LocalizedNameString(skill.Type.ToString());
				description.Text = Util.LocalizedContentsString(skill.Type.ToString());
			}
		}

		public override void Clear()
		{
			item = null;
		}

	}
}
