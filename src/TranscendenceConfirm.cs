/*
 * Drives a confirmation screen for raising an item's transcendence level by consuming other owned
 * items of the same category. SetUpgradeData fills the target and result slots and builds one
 * selectable row per eligible material. Each tap on a row goes through UseUpgrade, which
 * recomputes the total material experience and gold and has SetPreview show the level, progress
 * and stats the target would reach. StartUpgrade checks gold and asks for confirmation, then the
 * server reply refreshes the screen. Clear must run before SetUpgradeData is called again, because
 * the row map and selection are only emptied there.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ire
{
	public class TranscendenceConfirm:MonoBehaviour
	{
		/// <summary>
		/// Maximum number of material items that can be selected at once; UseUpgrade refuses more
		/// and the counter label shows it as the denominator.
		/// </summary>
		private const int limit = 10;
		
		public dfSprite target_back;
		public dfSprite target_icon;
		public dfLabel target_name;
		public dfLabel target_grade;
		public dfLabel target_step;
		public ButtonDataBinding target_binding;
		
		public dfSprite result_back;
		public dfSprite result_icon;
		public dfLabel result_name;
		public dfLabel result_grade;
		public dfLabel result_step;
		public ButtonDataBinding result_binding;
		
		public dfProgressBar progress;
		public dfLabel cur_exp;
		public dfScrollPanel materials;
		public dfLabel maxcount;
		public dfLabel goldPrice;
		
		public dfPanel weapon;
		public dfPanel armor;
		
		public dfLabel[] before_weapon;
		public dfLabel[] after_weapon;
		public dfLabel[] before_armor;
		public dfLabel[] after_armor;
		
		public TranscendenceRewardConfirm reward_confirm;
		public ChangeTargetItemConfirm change_confirn;
		
		/// <summary>
		/// Materials currently selected for consumption, in selection order; GetUpgradeData and
		/// StartUpgrade sum over this list.
		/// </summary>
		private List<BMNet.InventoryData> use_item = new List<BMNet.InventoryData>();
		/// <summary>
		/// Maps each listed material to its row control so UseUpgrade and AllRemove can toggle that
		/// row's "Use" marker; filled only by SetUpgradeData.
		/// </summary>
		private Dictionary<BMNet.InventoryData, dfControl> controls = new Dictionary<BMNet.InventoryData, dfControl>();
		
		private BMNet.InventoryData target_item;
		private SDataItem target_data;
		/// <summary>
		/// Transcendence recipe for the target's current level; its Exp is the experience needed to
		/// finish that level, and 0 means no further level.
		/// </summary>
		private SDataTranscendence recipe;
		/// <summary>
		/// Set once the target or the preview has reached a level whose recipe Exp is 0; while set,
		/// UseUpgrade refuses new selections.
		/// </summary>
		private bool max_upgrade = false;
		/// <summary>
		/// Becomes true when the previewed experience crosses at least one level;
		/// OnStartTranscendence uses it to choose between the reward popup and a plain refresh.
		/// </summary>
		private bool next_level = false;
		
		/// <summary>
		/// Resets next_level but not max_upgrade, which only Clear resets. The target's current
		/// progress is exp / recipe.Exp, so 30 of 120 shows 0.25 and "25%". Every owned item of the
		/// same category except the target, items with a nonzero state and locked items becomes a
		/// row; a tap selects it and a long press opens its info. Finally both stat panels are
		/// filled from the unchanged target.
		/// </summary>
		public void SetUpgradeData(BMNet.InventoryData target)
		{
			next_level = false;
			target_item = target;
			target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index, false);
			recipe = SystemDataMgr.Instance.TranscendenceMgr.Find(target_data.TranscendenceIndex, target.transcendence_level);
			
			if(recipe.Exp == 0)
			{
				max_upgrade = true;
			}
			
			Color32 itemColor = Util.GetItemGradeColor(target_data.Grade);
			
			target_back.SpriteName = Util.GetItemRarityFrame(target_data.Rarity);
			result_back.SpriteName = Util.GetItemRarityFrame(target_data.Rarity);
			
			target_icon.SpriteName = target_data.IconName;
			target_binding.data = target;
			target_binding.click_binding = ViewInfo;
			target_name.Text = result_name.Text = string.Format(Util.ColorMarkup(itemColor), Util.LocalizedNameString(target_data.Localize));
			target_grade.Text = result_grade.Text = Util.GetItemGradeString(target_data.Grade, target.transcendence_level);
			target_grade.Color = itemColor;
			result_icon.SpriteName = target_data.IconName;
			
			// The result slot gets its own copy so later previews can change its level without
			// touching the real inventory entry.
			var local = new BMNet.InventoryData();
			
			local.item_index = target.item_index;
			local.items_skill = target.items_skill;
			local.items_socket = target.items_socket;
			local.bonusattack = target.bonusattack;
			local.bonusabnormal = target.bonusabnormal;
			local.bonuselement = target.bonuselement;
			local.transcendence_level = target.transcendence_level;
			
			result_binding.data = local;
			result_binding.click_binding = ViewInfo;
			
			result_grade.Color = itemColor;
			
			
			if(target_data.Category == BMNet.ItemCategory.WEAPON|| target_data.Category == BMNet.ItemCategory.ARMOR)
			{
				target_step.IsVisible = result_step.IsVisible = true;
				target_step.Text = result_step.Text = Util.GetItemGradeStep(target_data.Step);
			}
			else
			{
				target_step.IsVisible = false;
				result_step.IsVisible = false;
			}
			
			if(max_upgrade)
			{
				progress.Value = 1f;
				cur_exp.Text = Util.AppendString("100%");
			}
			else
			{
				var cur = (float)target.transcendence_exp / (float)recipe.Exp;
				
				progress.Value = cur;
				cur_exp.Text = Util.AppendString(Mathf.FloorToInt(cur * 100),'%');
			}
			
			maxcount.Text = Util.AppendString(0,'/',limit);
			goldPrice.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"),0);
			goldPrice.Color = new Color32(255, 194,29,255);
			
			GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/TranscendenceList") as GameObject;
			// Rows are built from a filtered copy; the target itself must never be offered as its
			// own material.
			var list = Player.Instance.InvenMgr.GetOwnItemsByCategoryWithGrade(16, 100, target_data.Category, false);
			list.RemoveAll(x => x == target_item || x.item_state != 0);
			
			for(int i = 0; i < list.Count; ++i)
			{
				var inven = list[i];
				
				// Locked items are left out entirely, so they get no row and no entry in controls.
				if(inven.is_lock)
				{
					continue;
				}
				
				var item_data = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index, false);
				var color = Util.GetItemGradeColor(item_data.Grade);
				var object_ex = materials.AddPrefab(prefab);
				
				object_ex.AllowSignalEvents = false;
				controls.Add(inven, object_ex);
				
				// Row children are matched by their object names; a child with any other name is
				// left as the prefab set it.
				for(int j = 0; j < object_ex.Controls.Count; ++j)
				{
					var child = object_ex.Controls[j];
					
					switch(child.name)
					{
					case "Name":
						{
							var label = child as dfLabel;
							label.Text = Util.LocalizedNameString(item_data.Localize);
							label.Color = color;
						} break;
					case "Icon":
						{
							var data = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index, false);
							var sprite = child as dfSprite;
							sprite.SpriteName = data.IconName;
						} break;
					case "Background":
						{
							var sprite = child as dfSprite;
							sprite.SpriteName = Util.GetItemRarityFrame(item_data.Rarity);
						} break;
					case "Grade":
						{
							var label = child as dfLabel;
							label.Text = Util.GetItemGradeString(item_data.Grade, inven.transcendence_level);
							label.Color = color;
						} break;
					case "Step":
						{
							if(item_data.Category == BMNet.ItemCategory.WEAPON || item_data.Category == BMNet.ItemCategory.ARMOR)
							{
								child.IsVisible = true;
								var label = child as dfLabel;
								label.Text = Util.GetItemGradeStep(item_data.Step);
							}
							else
							{
								child.IsVisible = false;
							}
						} break;
					case "Use":
						{
							// The "Use" marker starts hidden and UseUpgrade shows it while the row
							// is selected.
							child.IsVisible = false;
						} break;
					}
				}
				
				var button = object_ex.GetComponent<ButtonDataBinding>();
				button.click_binding = UseUpgrade;
				button.long_binding = ViewInfo;
				button.data = inven;
			}
			
			prefab = null;
			
			SetBeforeData();
			SetAfterData(target_item);
			
			if(CampMgr.Instance.IsTutorial)
			{
				CampMgr.Instance.PlayTutorialParagraph();
			}
			
		}
		
		/// <summary>
		/// Takes the total experience and gold of the selected materials. CheckUpgrade returns the
		/// experience left over inside the reached level, so progress is that over the reached
		/// recipe's Exp; the percentage is capped at 100. The price turns red when it exceeds the
		/// player's gold. A copy of the target carrying the reached level and experience then feeds
		/// the result slot and the after-stats panel.
		/// </summary>
		public void SetPreview(int exp, int price)
		{
			SDataTranscendence upgrade_item = null;
			var cur_exp = CheckUpgrade(exp, out upgrade_item);
			
			if(max_upgrade)
			{
				progress.Value = 1f;
				this.cur_exp.Text = Util.AppendString("100%");
			}
			else
			{
				progress.Value = (float)cur_exp / (float)upgrade_item.Exp;
				this.cur_exp.Text = Util.AppendString(Mathf.FloorToInt(Mathf.Min(1f, progress.Value) * 100),'%');
			}
			
			goldPrice.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(price));
			
			if(price > Player.Instance.Gold)
			{
				goldPrice.Color = Color.red;
			}
			else
			{
				goldPrice.Color = new Color32(255, 194,29,255);
			}
			
			// Unlike the copy built in SetUpgradeData, this one also carries inven_sn and the
			// previewed experience.
			var local = new BMNet.InventoryData();
			
			local.item_index = target_item.item_index;
			local.inven_sn = target_item.inven_sn;
			local.items_skill = target_item.items_skill;
			local.items_socket = target_item.items_socket;
			local.bonusattack = target_item.bonusattack;
			local.bonuselement = target_item.bonuselement;
			local.bonusabnormal = target_item.bonusabnormal;
			local.transcendence_level = upgrade_item.Level;
			local.transcendence_exp = cur_exp;
			
			result_name.Text = string.Format(Util.ColorMarkup(Util.GetItemGradeColor(target_data.Grade)), Util.LocalizedNameString(target_data.Localize));
			result_grade.Text = Util.GetItemGradeString(target_data.Grade, local.transcendence_level);
			result_binding.data = local;
			result_binding.click_binding = ViewInfo;
			
			SetAfterData(local);
		}
		
		/// <summary>
		/// Adds the target's stored experience to the material experience and walks recipes level
		/// by level while the pool covers the current level's cost. Example: stored 50, materials
		/// 180, level cost 100, next level cost 150 gives 230, then 130 with the next recipe, which
		/// stops the loop and returns 130 with next_level true. Reaching a recipe with Exp 0
		/// returns 0 and sets max_upgrade. max_upgrade is cleared on entry, but next_level is only
		/// ever set here, never cleared.
		/// </summary>
		private int CheckUpgrade(int exp, out SDataTranscendence upgrade_item)
		{
			upgrade_item = recipe;
			
			exp += target_item.transcendence_exp;
			max_upgrade = false;
			
			while(upgrade_item.Exp <= exp)
			{
				exp -= upgrade_item.Exp;
				var new_item = SystemDataMgr.Instance.TranscendenceMgr.Find(upgrade_item.Index, (upgrade_item.Level + 1));
				upgrade_item = new_item;
				
				if(new_item.Exp == 0)
				{
					max_upgrade = true;
					next_level = true;
					return upgrade_item.Exp;
				}
				
				next_level = true;
			}
			
			return exp;
		}
		
		/// <summary>
		/// Each material gives its own TranscendenceEXP. A material that has a transcendence line
		/// also gives 70% of the SumExp of the recipe at its own level. Example: base 40 and SumExp
		/// 100 give 110. Fractions are summed as floats and floored once at the end, and the gold
		/// is the plain sum of TranscendenceGold.
		/// </summary>
		private void GetUpgradeData(out int exp, out int price)
		{
			exp = 0;
			price = 0;
			var total = 0f;
			
			foreach(var inven in use_item)
			{
				var data = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index, false);
				
				if(data.TranscendenceIndex != 0)
				{
					var recipe = SystemDataMgr.Instance.TranscendenceMgr.Find(data.TranscendenceIndex, inven.transcendence_level);
					total += data.TranscendenceEXP + recipe.SumExp * 0.7f;
				}
				else
				{
					total += data.TranscendenceEXP;
				}
				
				price += data.TranscendenceGold;
			}
			
			exp = Mathf.FloorToInt(total);
		}
		
		public void ViewInfo<T>(T data)
		{
			CampMgr.Instance.ItemInformation<T>(data);
		}
		
		/// <summary>
		/// Toggles a material in or out of the selection. A state of 1 is rejected with a toast.
		/// Removing clears max_upgrade and next_level so the new preview decides them again. Adding
		/// needs fewer than limit selected and the preview not already at the max; at the max the
		/// tap is silently ignored. After any change the preview and the count label are rebuilt.
		/// </summary>
		public void UseUpgrade<T>(T data)
		{
			var inven = data as BMNet.InventoryData;
			
			if(inven.item_state == 1)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANTSELECT"));
				return;
			}
			
			if(use_item.Contains(inven))
			{
				max_upgrade = false;
				next_level = false;
				// Throws if the row map was cleared without being rebuilt, since the lookup needs
				// the entry made by SetUpgradeData.
				var control = controls[inven];
				
				for(int i = 0; i < control.Controls.Count; ++i)
				{
					var child = control.Controls[i];
					
					if(child.name == "Use")
					{
						child.IsVisible = false;
					}
				}
				
				use_item.Remove(inven);
			}
			else
			{
				if(use_item.Count < limit)
				{
					if(!max_upgrade)
					{
						var control = controls[inven];
						
						for(int i = 0; i < control.Controls.Count; ++i)
						{
							var child = control.Controls[i];
							
							if(child.name == "Use")
							{
								child.IsVisible = true;
							}
						}
						
						use_item.Add(inven);
					}
					else
					{
						return;
					}
				}
				else
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("OVERCOUNTTRANSCENDENCE"));
					return;
				}
			}
			
			var exp = 0;
			var price = 0;
			GetUpgradeData(out exp, out price);
			SetPreview(exp, price);
			
			maxcount.Text = Util.AppendString(use_item.Count,'/',limit);
		}
		
		/// <summary>
		/// Hides every selected row's marker before emptying the list. It then previews zero
		/// material experience, which shows the target's own stored progress again.
		/// </summary>
		public void AllRemove()
		{
			for(int i = 0, max = use_item.Count; i < max; ++i)
			{
				var control = controls[use_item[i]];
				
				for(int j = 0; j < control.Controls.Count; ++j)
				{
					var child = control.Controls[j];
					
					if(child.name == "Use")
					{
						child.IsVisible = false;
					}
				}
			}
			
			use_item.Clear();
			next_level = false;
			
			var exp = 0;
			var price = 0;
			GetUpgradeData(out exp, out price);
			SetPreview(exp, price);
		}
		
		/// <summary>
		/// Weapons and armor each have their own panel; any other category leaves both panels as
		/// they were.
		/// </summary>
		private void SetBeforeData()
		{
			if(target_data.Category == BMNet.ItemCategory.WEAPON)
			{
				weapon.IsVisible = true;
				armor.IsVisible = false;
				SetWeaponAbility(target_item, before_weapon);
			}
			else if(target_data.Category == BMNet.ItemCategory.ARMOR)
			{
				weapon.IsVisible = false;
				armor.IsVisible = true;
				SetArmorAbility(target_item, before_armor);
			}
		}
		
		private void SetAfterData(BMNet.InventoryData inven)
		{
			if(target_data.Category == BMNet.ItemCategory.WEAPON)
			{
				weapon.IsVisible = true;
				armor.IsVisible = false;
				SetWeaponAbility(inven, after_weapon);
			}
			else if(target_data.Category == BMNet.ItemCategory.ARMOR)
			{
				weapon.IsVisible = false;
				armor.IsVisible = true;
				SetArmorAbility(inven, after_armor);
			}
		}
		
		/// <summary>
		/// Labels are matched by object name, and each shows the full value with the transcendence
		/// bonus in parentheses only when that bonus is positive. Element and abnormal show "-"
		/// when the target item has no such type; otherwise their icon sprite name is built as
		/// "Add" + type + "Power". Both ability objects are handed back through
		/// RefundAbilityVariable after all labels are written, so neither may be kept afterwards.
		/// </summary>
		private void SetWeaponAbility(BMNet.InventoryData inven, dfLabel[] values)
		{
			var now = AbilityCalculator.GetItemAbility(inven, false);
			var bound = AbilityCalculator.GetTranscendenceAbility(inven);
			
			for(int index = 0, max = values.Length; index < max; ++index)
			{
				var child = values[index];
				
				switch(child.name)
				{
				case "AttackValue":
					{
						if(bound.AttackPower > 0)
						{
							child.Text = Util.AppendString(Util.ConvertNumberForm(now.AttackPower), " (+", Util.ConvertNumberForm(bound.AttackPower), ')');
						}
						else
						{
							child.Text = Util.ConvertNumberForm(now.AttackPower);
						}
					} break;
				case "ElementValue":
					{
						if(target_data.Ability.ElementType == ElementType.None)
						{
							child.Text = "-";
						}
						else
						{
							if(bound.ElementPower > 0)
							{
								child.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.ElementType, "Power")), Util.ConvertNumberForm(now.ElementPower), " (+", Util.ConvertNumberForm(bound.ElementPower), ')');
							}
							else
							{
								child.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.ElementType, "Power")), Util.ConvertNumberForm(now.ElementPower));
							}
						}
					} break;
				case "AbnormalValue":
					{
						if(target_data.Ability.AbnormalType == AbnormalType.None)
						{
							child.Text = "-";
						}
						else
						{
							if(bound.AbnormalPower > 0)
							{
								child.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.AbnormalType, "Power")), Util.ConvertNumberForm(now.AbnormalPower), " (+", Util.ConvertNumberForm(bound.AbnormalPower), ')');
							}
							else
							{
								child.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target_data.Ability.AbnormalType, "Power")), Util.ConvertNumberForm(now.AbnormalPower));
							}
						}
					} break;
				case "CriticalValue":
					{
						if(bound.CriticalRate > 0)
						{
							child.Text = Util.AppendString(Util.ReviseFloatError(now.CriticalRate, 2), "% (+", Util.ReviseFloatError(bound.CriticalRate, 2), "%)");
						}
						else
						{
							child.Text = Util.AppendString(Util.ReviseFloatError(now.CriticalRate, 2), '%');
						}
					} break;
				case "ForceValue":
					{
						if(bound.Force > 0)
						{
							child.Text = Util.AppendString(Util.ConvertNumberForm(now.Force), " (+", Util.ConvertNumberForm(bound.Force), ')');
						}
						else
						{
							child.Text = Util.ConvertNumberForm(now.Force);
						}
					} break;
				}
			}
			
			AbilityCalculator.RefundAbilityVariable(now);
			AbilityCalculator.RefundAbilityVariable(bound);
		}
		
		/// <summary>
		/// Same name-based matching as the weapon panel, but every armor line always shows the
		/// bonus in parentheses, even when it is zero.
		/// </summary>
		private void SetArmorAbility(BMNet.InventoryData inven, dfLabel[] values)
		{
			var now = AbilityCalculator.GetItemAbility(inven, false);
			var bound = AbilityCalculator.GetTranscendenceAbility(inven);
			
			for(int index = 0, max = values.Length; index < max; ++index)
			{
				var child = values[index];
				
				switch(child.name)
				{
				case "DefenseValue":
					{
						child.Text = Util.AppendString(Util.ConvertNumberForm(now.DefensePower), " (+", Util.ConvertNumberForm(bound.DefensePower), ')');
					} break;
				case "FireResistValue":
					{
						child.Text = Util.AppendString(Util.ConvertNumberForm(now.FireResist), " (+", Util.ConvertNumberForm(bound.FireResist), ')');
					} break;
				case "WindResistValue":
					{
						child.Text = Util.AppendString(Util.ConvertNumberForm(now.WindResist), " (+", Util.ConvertNumberForm(bound.WindResist), ')');
					} break;
				case "ElectronicResistValue":
					{
						child.Text = Util.AppendString(Util.ConvertNumberForm(now.ElectronicResist), " (+", Util.ConvertNumberForm(bound.ElectronicResist), ')');
					} break;
				case "DarknessResistValue":
					{
						child.Text = Util.AppendString(Util.ConvertNumberForm(now.DarknessResist), " (+", Util.ConvertNumberForm(bound.DarknessResist), ')');
					} break;
				case "StabilityValue":
					{
						child.Text = Util.AppendString(Util.ConvertNumberForm(now.Stability), " (+", Util.ConvertNumberForm(bound.Stability), ')');
					} break;
				}
			}
			
			AbilityCalculator.RefundAbilityVariable(now);
			AbilityCalculator.RefundAbilityVariable(bound);
		}
		
		/// <summary>
		/// Does nothing for items without a transcendence line. The gold check repeats the
		/// TranscendenceGold sum so the request is not sent when the player is short. Confirming
		/// opens a two-button popup built from the localized entry's name, contents and name again.
		/// </summary>
		public void StartUpgrade()
		{
			if(target_data.TranscendenceIndex == 0)
			{
				return;
			}
			
			if(use_item.Count > 0)
			{
				var gold = 0;
				
				foreach(var inven in use_item)
				{
					var data = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index, false);
					gold += data.TranscendenceGold;
				}
				
				if(Player.Instance.Gold < gold)
				{
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
					return;
				}
				
				var msg = SystemDataMgr.Instance.LocalizeMgr.Find("CONFIRMTRANSCENDENCEUPGRADE");
				var str = new string[]
				{
					msg.Name,
					msg.Contents,
					msg.Name
				};
				
				var confirm = PopupMgr.AddPopup(PopupType.TWO, OnConfirmTranscendence);
				confirm.SetData(str);
				
			}
			else
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOTSELECTEDUPGRADESTONE")); 
				
				// With no material selected during the tutorial, the tutorial is skipped instead
				// of advanced.
				if(CampMgr.Instance.IsTutorial)
				{
					CampMgr.Instance.SkipTutorial();
				}
			}
		}
		
		/// <summary>
		/// Only the OK answer sends the request; each selected material is converted to the
		/// request's material form.
		/// </summary>
		private void OnConfirmTranscendence(bool is_ok)
		{
			if(is_ok)
			{
				var list = new List<BMNet.ItemData_Transcendence>();
				
				foreach(var item in use_item)
				{
					list.Add(Util.ToItemData_Tr(item));
				}
				
				WebController.Instance.TranscendenceItem(target_item, list, OnStartTranscendence);
			}
		}
		
		/// <summary>
		/// Refreshes player data first. If the preview crossed a level, the reward popup receives
		/// the old target before target_item is replaced by the returned item, and Refresh runs as
		/// its callback. Otherwise a particle plays over the progress bar and the screen rebuilds
		/// at once.
		/// </summary>
		private void OnStartTranscendence<T>(T data)
		{
			var msg = data as BMNet.Res_ItemTranscendence;
			
			CampMgr.Instance.SetPlayerData();
			
			if(next_level)
			{
				reward_confirm.Init(Util.LocalizedNameString("TRANSCENDENCESUCCESS"), target_item, msg.item_result, Refresh);
				target_item = msg.item_result;
				
				if(CampMgr.Instance.IsTutorial)
				{
					CampMgr.Instance.NextTutorialOverlay();
				}
			}
			else
			{
				Util.PlayParticle("Particle/UI/UI_Transendence_01", progress.CachedTransform);
				target_item = msg.item_result;
				Refresh();
			}
		}
		
		/// <summary>
		/// Clear must come first so the old rows, map entries and selection don't mix with the
		/// rebuilt ones.
		/// </summary>
		private void Refresh()
		{
			Clear();
			
			SetUpgradeData(target_item);
		}
		
		public void ChangeTargetItem()
		{
			change_confirn.Init(ChangeTargetItemConfirm.ChangeItemFilter.Transcendence, target_item, OnChangeTargetItem);
		}
		
		private void OnChangeTargetItem(BMNet.InventoryData inven)
		{
			Clear();
			
			SetUpgradeData(inven);
		}
		
		/// <summary>
		/// Empties the selection and row map and removes the row controls, so no old material can
		/// still be selected after a rebuild. next_level is not reset here; SetUpgradeData does
		/// that.
		/// </summary>
		public void Clear()
		{
			max_upgrade = false;
			
			use_item.Clear();
			controls.Clear();
			
			Util.AllRemoveChildControl(materials);
			materials.ScrollToTop();
			
			change_confirn.Close();
		}
	}
}
