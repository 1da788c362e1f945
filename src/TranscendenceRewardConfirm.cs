/*
 * Shows an item after transcendence, together with rows comparing its abilities before and after.
 * Init only acts when the reward count is positive. It registers Close for Escape, sets the title,
 * loads the ability row prefab, fills the item card, builds one row for each nonzero ability, and
 * plays the reveal effect. Rows are removed only by Clear, so calling Init again without Close
 * adds new rows after the old ones. Close runs the callback, removes the rows, drops the prefab
 * reference and hides the panel.
 */
using BMNet;
using UnityEngine;

namespace Ire
{
	public class TranscendenceRewardConfirm : MonoBehaviour
	{
		public dfPanel panel = null;
		public dfLabel title = null;
		public dfPanel item = null;
		public dfScrollPanel ability = null;

		private System.Action receiver = null;

		protected GameObject ability_prefab = null;

		public void Init(string title, InventoryData previous, InventoryData reward, System.Action receiver)
		{
			if (reward.item_count > 0)
			{
				CampMgr.Instance.Escape = Close;

				this.title.Text = title;

				// The prefab must be loaded before SetAbility, because every row is instantiated
				// from it; Clear sets it back to null.
				ability_prefab = ResourcesMgr.LoadResource("UI/Camp/RewardAbility") as GameObject;

				this.receiver = receiver;

				var _data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index);
				// The static record looked up here drives the name, icon, frame, grade and step
				// shown on the card.
				SetControl(reward, _data);

				SetAbility(ability, previous, reward);

				StartReward(); //reward flow
			}
		}

		private void SetControl(InventoryData reward, SDataItem data)
		{
			panel.IsVisible = true;

			var _gradeColor = Util.GetItemGradeColor(data.Grade);

			for (int i = 0, size = item.Controls.Count; i < size; i++)
			{
				var _control = item.Controls[i];
				var _control_name = _control.name;

				switch (_control_name)
				{
					case "Name": { var _label = _control as dfLabel; _label.Text = Util.LocalizedNameString(data.Localize); _label.Color = _gradeColor; } break;
					case "Count":
						{
							// The count label appears only for stackable items (MaxCount above 1).
							if (data.MaxCount > 1)
							{
								var _label = _control as dfLabel;
								_label.IsVisible = true;
								_label.Text = Util.AppendString('x', reward.item_count);
							}
							else _control.IsVisible = false;
						}
						break;
					case "Icon": { var _sprite = _control as dfSprite; _sprite.SpriteName = data.IconName; } break;
					case "IconBack": { var _sprite = _control as dfSprite; _sprite.SpriteName = Util.GetItemRarityFrame(data.Rarity); } break;
					case "Grade": { var _label = _control as dfLabel; _label.Text = Util.GetItemGradeString(data.Grade, reward.transcendence_level); _label.Color = _gradeColor; } break;
					case "Step":
						{
							// The step label appears only for NORMAL and CHARACTER items.
							if ((data.Category == ItemCategory.NORMAL) || (data.Category == ItemCategory.CHARACTER))
							{
								_control.IsVisible = true;

								var _label = _control as dfLabel;
								_label.Text = Util.GetItemGradeStep(data.Step);
							}
							else _control.IsVisible = false;
						}
						break;
				}
			}
		}

		private void SetAbilityField(string icon, string field, string value)
		{
			// Each call appends one row to the ability scroll panel. The prefab's children must be
			// named Ability, Value and Sprite to be filled.
			var _control = ability.AddPrefab(ability_prefab);
			_control.AllowSignalEvents = false;

			for (int i = 0, size = _control.Controls.Count; i < size; i++)
			{
				var _child = _control.Controls[i];
				var _name = _child.name;

				switch (_name)
				{
					case "Ability":
						{
							var _label = _child as dfLabel;
							// The field is a localization key, not display text.
							_label.Text = Util.LocalizedNameString(field);
						} break;
					case "Value":
						{
							var _label = _child as dfLabel;
							_label.Text = value;
						}
						break;
					case "Sprite":
						{
							var _sprite = _child as dfSprite;
							_sprite.SpriteName = icon;
						} break;
				}
			}
		}

		private void SetAbility(dfScrollPanel panel, InventoryData before, InventoryData after)
		{
			// The copies carry only the index, skill, socket and bonus fields. Other fields of the
			// inventory entries, such as transcendence_level, keep their defaults, so
			// GetItemAbility works on these reduced copies. GetTranscendenceAbility, in contrast,
			// receives the original entries.
			var _before = new InventoryData();
			_before.item_index = before.item_index;
			_before.items_skill = before.items_skill;
			_before.items_socket = before.items_socket;
			_before.bonusattack = before.bonusattack;
			_before.bonusabnormal = before.bonusabnormal;
			_before.bonuselement = before.bonuselement;

			var _after = new InventoryData();
			_after.item_index = after.item_index;
			_after.items_skill = after.items_skill;
			_after.items_socket = after.items_socket;
			_after.bonusattack = after.bonusattack;
			_after.bonusabnormal = after.bonusabnormal;
			_after.bonuselement = after.bonuselement;

			var _beforeAbility = AbilityCalculator.GetItemAbility(_before, true);
			var _afterAbility = AbilityCalculator.GetItemAbility(_after, true);

			var _beforeTranscendence = AbilityCalculator.GetTranscendenceAbility(before);
			var _afterTranscendence = AbilityCalculator.GetTranscendenceAbility(after);

			var _item = SystemDataMgr.Instance.ItemMgr.Find(after.item_index);

			// Each row formats INCREASESTATUS with two values: the after total followed by
			// "(+transcendence part)", and the growth of the transcendence part. For example,
			// AttackPower 1200 with an after part of 150 and a before part of 100 gives 1200(+150)
			// and 50, before number formatting.
			var _increase = Util.LocalizedContentsString("INCREASESTATUS");
			// A row appears only when the ability on the after copy is nonzero. An ability that
			// drops to zero therefore gets no row, even if it changed.
			if (_afterAbility.AttackPower != 0)
			{
				SetAbilityField("Icon_Stat_AttackPower", "ATTACKPOWER", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.AttackPower), "(+", _afterTranscendence.AttackPower, ')'), Util.ConvertNumberForm(_afterTranscendence.AttackPower - _beforeTranscendence.AttackPower)));
			}

			if (_afterAbility.ElementPower != 0)
			{
				// For element and abnormal rows, both the icon name and the label key come from
				// the item's static Ability types rather than fixed strings.
				SetAbilityField(Util.AppendString("Icon_Stat_", _item.Ability.ElementType, "Power"), _item.Ability.ElementType.ToString(), string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.ElementPower), "(+", _afterTranscendence.ElementPower, ')'), Util.ConvertNumberForm(_afterTranscendence.ElementPower - _beforeTranscendence.ElementPower)));
			}

			if (_afterAbility.AbnormalPower != 0)
			{
				SetAbilityField(Util.AppendString("Icon_Stat_", _item.Ability.AbnormalType, "Power"), _item.Ability.AbnormalType.ToString(), string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.AbnormalPower), "(+", _afterTranscendence.AbnormalPower, ')'), Util.ConvertNumberForm(_afterTranscendence.AbnormalPower - _beforeTranscendence.AbnormalPower)));
			}

			if (_afterAbility.DefensePower != 0)
			{
				SetAbilityField("Icon_Stat_DefensePower", "DEFENSEPOWER", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.DefensePower), "(+", _afterTranscendence.DefensePower, ')'), Util.ConvertNumberForm(_afterTranscendence.DefensePower - _beforeTranscendence.DefensePower)));
			}

			if (_afterAbility.CriticalRate != 0.0f)
			{
				// Critical rate is a float, so it goes through ReviseFloatError with 2 as the
				// second argument and is shown with percent signs instead of ConvertNumberForm.
				SetAbilityField("Icon_Stat_CriticalRate", "CRITICALRATE", string.Format(_increase, Util.AppendString(Util.ReviseFloatError(_afterAbility.CriticalRate, 2), '%', "(+", Util.ReviseFloatError(_afterTranscendence.CriticalRate, 2), "%)"), Util.AppendString(Util.ReviseFloatError(_afterTranscendence.CriticalRate - _beforeTranscendence.CriticalRate, 2), '%')));
			}

			if (_afterAbility.Force != 0)
			{
				// Force and Stability use the AddForce and AddStability sprites instead of the
				// Icon_Stat_ names used by the other rows.
				SetAbilityField("AddForce", "FORCE", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.Force), "(+", _afterTranscendence.Force, ')'), Util.ConvertNumberForm(_afterTranscendence.Force - _beforeTranscendence.Force)));
			}

			if (_afterAbility.Stability != 0)
			{
				SetAbilityField("AddStability", "STABILITY", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.Stability), "(+", _afterTranscendence.Stability, ')'), Util.ConvertNumberForm(_afterTranscendence.Stability - _beforeTranscendence.Stability)));
			}

			if (_afterAbility.FireResist != 0)
			{
				SetAbilityField("Icon_Stat_FireResist", "FIRERESIST", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.FireResist), "(+", _afterTranscendence.FireResist, ')'), Util.ConvertNumberForm(_afterTranscendence.FireResist - _beforeTranscendence.FireResist)));
			}

			if (_afterAbility.WindResist != 0)
			{
				SetAbilityField("Icon_Stat_WindResist", "WINDRESIST", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.WindResist), "(+", _afterTranscendence.WindResist, ')'), Util.ConvertNumberForm(_afterTranscendence.WindResist - _beforeTranscendence.WindResist)));
			}

			if (_afterAbility.ElectronicResist != 0)
			{
				SetAbilityField("Icon_Stat_ElectronicResist", "ELECTRONICRESIST", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.ElectronicResist), "(+", _afterTranscendence.ElectronicResist, ')'), Util.ConvertNumberForm(_afterTranscendence.ElectronicResist - _beforeTranscendence.ElectronicResist)));
			}

			if (_afterAbility.DarknessResist != 0)
			{
				SetAbilityField("Icon_Stat_DarknessResist", "DARKNESSRESIST", string.Format(_increase, Util.AppendString(Util.ConvertNumberForm(_afterAbility.DarknessResist), "(+", _afterTranscendence.DarknessResist, ')'), Util.ConvertNumberForm(_afterTranscendence.DarknessResist - _beforeTranscendence.DarknessResist)));
			}

			// All four ability objects are handed back to AbilityCalculator once the rows are
			// built, and none of them is read after this point.
			AbilityCalculator.RefundAbilityVariable(_beforeAbility);
			AbilityCalculator.RefundAbilityVariable(_afterAbility);

			AbilityCalculator.RefundAbilityVariable(_beforeTranscendence);
			AbilityCalculator.RefundAbilityVariable(_afterTranscendence);
		}

		private void StartReward()
		{
			item.SendMessage("Play");
			// The particle attaches to the first child of the item panel, which must therefore
			// have at least one child.
			Util.PlayParticle("Particle/UI/UI_Reinforce_01", item.Controls[0].CachedTransform);
		}

		public void Close()
		{
			// Clearing the Escape handler first keeps a later Escape press from calling Close on a
			// panel that is already closed.
			CampMgr.Instance.Escape = null;

			if (receiver != null)
			{
				receiver();
			}

			Clear();

			panel.IsVisible = false;
		}

		public void Clear()
		{
			Util.AllRemoveChildControl(ability);
			// Dropping the prefab reference makes the next Init load it again.
			ability_prefab = null;
		}
	}
}
