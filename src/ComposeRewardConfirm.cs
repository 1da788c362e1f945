/*
 * Shows a confirmation panel that compares a reward item with a previous item. Init is the entry
 * point. It loads three row prefabs and fills the fixed controls of the item panel. It then adds
 * rows to two scroll panels: one row per non-zero stat in the ability panel, and in the skill
 * panel the fixed skill-point rows, then the random bonus rows, then the shard-slot rows. Finally
 * it plays the item animation. Init registers Close on CampMgr.Instance.Escape, and Close clears
 * that hook, calls the stored callback, removes the rows and drops the prefab references.
 */
using System;
using BMNet;
using UnityEngine;

namespace Ire
{
	public class ComposeRewardConfirm : MonoBehaviour
	{
		/// <summary>
		/// Root panel. SetControl makes it visible and Close hides it.
		/// </summary>
		public dfPanel panel;
		public dfLabel title;
		/// <summary>
		/// SetControl and SetAbilityField find this panel's children by control name. StartReward
		/// attaches the particle to its first child.
		/// </summary>
		public dfPanel item;
		/// <summary>
		/// Gets one row, built from ability_prefab, for each stat whose value on the reward item is
		/// non-zero.
		/// </summary>
		public dfScrollPanel ability;
		/// <summary>
		/// Gets the skill-point, random bonus and shard rows, in the order Init adds them.
		/// </summary>
		public dfScrollPanel skill;

		/// <summary>
		/// Callback run by Close. It stays null until an Init call passes the reward-count check.
		/// </summary>
		private Action receiver = null;

		/// <summary>
		/// SetPrefab loads these three prefabs and Clear sets them back to null, so every AddPrefab
		/// call depends on SetPrefab having run in the current Init.
		/// </summary>
		protected GameObject ability_prefab = null;
		protected GameObject default_prefab = null;
		protected GameObject shard_prefab = null;

		/// <summary>
		/// Virtual, so a subclass can load other prefabs. The `as` cast leaves a field null if the
		/// loaded resource is not a GameObject.
		/// </summary>
		protected virtual void SetPrefab()
		{
			default_prefab = ResourcesMgr.LoadResource("UI/Camp/RewardSkillPoint") as GameObject;
			shard_prefab = ResourcesMgr.LoadResource("UI/Camp/RewardShardSkillPoint") as GameObject;
			ability_prefab = ResourcesMgr.LoadResource("UI/Camp/RewardAbility") as GameObject;
		}

		/// <summary>
		/// Does nothing at all when reward.item_count is zero or negative. In that case the Escape
		/// hook, title, callback and rows keep whatever state they had before.
		/// </summary>
		public void Init(string title, InventoryData previous, InventoryData reward, Action receiver)
		{
			if (reward.item_count > 0)
			{
				// Pressing escape in the camp now routes to Close until Close resets the hook.
				CampMgr.Instance.Escape = new Action(Close);

				this.title.Text = title;

				// Must run before any Set* call below, because each of them instantiates rows from
				// these prefabs.
				SetPrefab();
				this.receiver = receiver;

				// prev_data is only used to compare fixed skill points. ItemMgr.Find must return a
				// value here, because SetDefaultItemSkillPoint reads its Lookup.
				SDataItem prev_data = SystemDataMgr.Instance.ItemMgr.Find(previous.item_index);
				SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index);

				SetControl(reward, item_data);

				SetAbility(ability, previous, reward);

				// The calls add skill rows in order: fixed item slots, then random bonuses, then
				// shard sockets.
				SetDefaultItemSkillPoint(prev_data, item_data);
				SetRandomSkillPoint(reward);
				SetShardSkillPoint(reward, item_data);

				StartReward();
			}
		}

		/// <summary>
		/// Computes the item's Ability for the previous and reward inventory entries, plus a
		/// transcendence bonus for the reward. For each stat it adds a row only if the reward value
		/// is non-zero. The INCREASESTATUS text gets the new value as its first argument and the
		/// change from before as its second. When the bonus is positive, " (+bonus)" is appended to
		/// the first argument. Example: attack 100 before, 120 after, bonus 5 gives "120 (+5)" and
		/// "20" in their formatted forms.
		/// </summary>
		private void SetAbility(dfScrollPanel panel, InventoryData before, InventoryData after)
		{
			Ability ability_before = AbilityCalculator.GetItemAbility(before);
			Ability ability_after = AbilityCalculator.GetItemAbility(after);
			Ability ability_bonus = AbilityCalculator.GetTranscendenceAbility(after);

			// Read only for the element and abnormal rows, which build the icon and label names
			// from the item's ElementType and AbnormalType.
			SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(after.item_index);

			string str = Util.LocalizedContentsString("INCREASESTATUS");

			if (ability_after.AttackPower != 0f)
			{
				if (ability_bonus.AttackPower > 0f)
					SetAbilityField("Icon_Stat_AttackPower", "ATTACKPOWER", string.Format(str, ability_after.AttackPower.ConvertNumberForm() + " (+" + ability_bonus.AttackPower.ConvertNumberForm() + ')',
						(ability_after.AttackPower - ability_before.AttackPower).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_AttackPower", "ATTACKPOWER", string.Format(str, ability_after.AttackPower.ConvertNumberForm(),
						(ability_after.AttackPower - ability_before.AttackPower).ConvertNumberForm()));
			}

			if (ability_after.ElementPower != 0f)
			{
				// The icon name is built from the element type, as "Icon_Stat_" + type + "Power",
				// and the label key is the type's enum name.
				if (ability_bonus.ElementPower > 0f)
					SetAbilityField("Icon_Stat_" + item_data.Ability.ElementType + "Power", item_data.Ability.ElementType.ToString(), string.Format(str, ability_after.ElementPower.ConvertNumberForm() + " (+" + ability_bonus.ElementPower.ConvertNumberForm() + ')',
						(ability_after.ElementPower - ability_before.ElementPower).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_" + item_data.Ability.ElementType + "Power", item_data.Ability.ElementType.ToString(), string.Format(str, ability_after.ElementPower.ConvertNumberForm(),
						(ability_after.ElementPower - ability_before.ElementPower).ConvertNumberForm()));
			}

			if (ability_after.AbnormalPower != 0f)
			{
				if (ability_bonus.AbnormalPower > 0f)
					SetAbilityField("Icon_Stat_" + item_data.Ability.AbnormalType + "Power", item_data.Ability.AbnormalType.ToString(), string.Format(str, ability_after.AbnormalPower.ConvertNumberForm() + " (+" + ability_bonus.AbnormalPower.ConvertNumberForm() + ')',
						(ability_after.AbnormalPower - ability_before.AbnormalPower).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_" + item_data.Ability.AbnormalType + "Power", item_data.Ability.AbnormalType.ToString(), string.Format(str, ability_after.AbnormalPower.ConvertNumberForm(),
						(ability_after.AbnormalPower - ability_before.AbnormalPower).ConvertNumberForm()));
			}

			if (ability_after.DefensePower != 0f)
			{
				if (ability_bonus.DefensePower > 0f)
					SetAbilityField("Icon_Stat_DefensePower", "DEFENSEPOWER", string.Format(str, ability_after.DefensePower.ConvertNumberForm() + " (+" + ability_bonus.DefensePower.ConvertNumberForm() + ')',
						(ability_after.DefensePower - ability_before.DefensePower).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_DefensePower", "DEFENSEPOWER", string.Format(str, ability_after.DefensePower.ConvertNumberForm(),
						(ability_after.DefensePower - ability_before.DefensePower).ConvertNumberForm()));
			}

			// Critical rate is formatted with ReviseFloatError and a '%' suffix on each number,
			// where the other stats use ConvertNumberForm.
			if (ability_after.CriticalRate != 0)
			{
				if (ability_bonus.CriticalRate > 0)
					SetAbilityField("Icon_Stat_CriticalRate", "CRITICALRATE", string.Format(str, ability_after.CriticalRate.ReviseFloatError() + "% (+" + ability_bonus.CriticalRate.ReviseFloatError() + "%)",
						(ability_after.CriticalRate - ability_before.CriticalRate).ReviseFloatError() + '%'));
				else
					SetAbilityField("Icon_Stat_CriticalRate", "CRITICALRATE", string.Format(str, ability_after.CriticalRate.ReviseFloatError() + '%',
						(ability_after.CriticalRate - ability_before.CriticalRate).ReviseFloatError() + '%'));
			}

			// Force and Stability use the sprites "AddForce" and "AddStability" rather than an
			// Icon_Stat_ name.
			if (ability_after.Force != 0)
			{
				if (ability_bonus.Force > 0)
					SetAbilityField("AddForce", "FORCE", string.Format(str, ability_after.Force.ConvertNumberForm() + " (+" + ability_bonus.Force.ConvertNumberForm() + ')',
						(ability_after.Force - ability_before.Force).ConvertNumberForm()));
				else
					SetAbilityField("AddForce", "FORCE", string.Format(str, ability_after.Force.ConvertNumberForm(),
						(ability_after.Force - ability_before.Force).ConvertNumberForm()));
			}

			if (ability_after.Stability != 0)
			{
				if (ability_bonus.Stability > 0)
					SetAbilityField("AddStability", "STABILITY", string.Format(str, ability_after.Stability.ConvertNumberForm() + " (+" + ability_bonus.Stability.ConvertNumberForm() + ')',
						(ability_after.Stability - ability_before.Stability).ConvertNumberForm()));
				else
					SetAbilityField("AddStability", "STABILITY", string.Format(str, ability_after.Stability.ConvertNumberForm(),
						(ability_after.Stability - ability_before.Stability).ConvertNumberForm()));
			}

			if (ability_after.FireResist != 0f)
			{
				if (ability_bonus.FireResist > 0f)
					SetAbilityField("Icon_Stat_FireResist", "FIRERESIST", string.Format(str, ability_after.FireResist.ConvertNumberForm() + " (+" + ability_bonus.FireResist.ConvertNumberForm() + ')',
						(ability_after.FireResist - ability_before.FireResist).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_FireResist", "FIRERESIST", string.Format(str, ability_after.FireResist.ConvertNumberForm(),
						(ability_after.FireResist - ability_before.FireResist).ConvertNumberForm()));
			}

			if (ability_after.WindResist != 0f)
			{
				if (ability_bonus.WindResist > 0f)
					SetAbilityField("Icon_Stat_WindResist", "WINDRESIST", string.Format(str, ability_after.WindResist.ConvertNumberForm() + " (+" + ability_bonus.WindResist.ConvertNumberForm() + ')',
						(ability_after.WindResist - ability_before.WindResist).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_WindResist", "WINDRESIST", string.Format(str, ability_after.WindResist.ConvertNumberForm(),
						(ability_after.WindResist - ability_before.WindResist).ConvertNumberForm()));
			}

			if (ability_after.ElectronicResist != 0f)
			{
				if (ability_bonus.ElectronicResist > 0f)
					SetAbilityField("Icon_Stat_ElectronicResist", "ELECTRONICRESIST", string.Format(str, ability_after.ElectronicResist.ConvertNumberForm() + " (+" + ability_bonus.ElectronicResist.ConvertNumberForm() + ')',
						(ability_after.ElectronicResist - ability_before.ElectronicResist).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_ElectronicResist", "ELECTRONICRESIST", string.Format(str, ability_after.ElectronicResist.ConvertNumberForm(),
						(ability_after.ElectronicResist - ability_before.ElectronicResist).ConvertNumberForm()));
			}

			if (ability_after.DarknessResist != 0f)
			{
				if (ability_bonus.DarknessResist > 0f)
					SetAbilityField("Icon_Stat_DarknessResist", "DARKNESSRESIST", string.Format(str, ability_after.DarknessResist.ConvertNumberForm() + " (+" + ability_bonus.DarknessResist.ConvertNumberForm() + ')',
						(ability_after.DarknessResist - ability_before.DarknessResist).ConvertNumberForm()));
				else
					SetAbilityField("Icon_Stat_DarknessResist", "DARKNESSRESIST", string.Format(str, ability_after.DarknessResist.ConvertNumberForm(),
						(ability_after.DarknessResist - ability_before.DarknessResist).ConvertNumberForm()));
			}

			// All three Ability objects go back to AbilityCalculator here and are not used again
			// in this method.
			AbilityCalculator.RefundAbilityVariable(ability_before);
			AbilityCalculator.RefundAbilityVariable(ability_after);
			AbilityCalculator.RefundAbilityVariable(ability_bonus);
		}

		/// <summary>
		/// Makes the panel visible and walks the item panel's children. Each child is filled
		/// according to its name, and children with other names are left unchanged. Name and Grade
		/// share the grade color.
		/// </summary>
		protected virtual void SetControl(InventoryData reward, SDataItem data)
		{
			this.panel.IsVisible = true;

			Color32 color = Util.GetItemGradeColor(data.Grade);

			for (int i = 0, count = this.item.Controls.Count; i < count; ++i)
			{
				var ctrl = this.item.Controls[i];

				switch (ctrl.name)
				{
					case "Name":
						var name = ctrl as dfLabel;
						name.Text = Util.LocalizedNameString(data.Localize);
						name.Color = color;
						break;

					case "Count":
						// A stack count such as "x3" appears only when the item can stack
						// (MaxCount above 1). Otherwise the label is hidden.
						if (data.MaxCount > 1)
						{
							var count_a = ctrl as dfLabel;
							count_a.IsVisible = true;
							count_a.Text = 'x' + reward.item_count.ToString();
						}
						else
							ctrl.IsVisible = false;
						break;

					case "Icon":
						var icon = ctrl as dfSprite;
						icon.SpriteName = data.IconName;
						break;

					case "IconBack":
						var icon_back = ctrl as dfSprite;
						icon_back.SpriteName = Util.GetItemRarityFrame(data.Rarity);
						break;

					case "Grade":
						var grade = ctrl as dfLabel;
						// The grade text also includes the reward's transcendence level.
						grade.Text = Util.GetItemGradeString(data.Grade, reward.transcendence_level);
						grade.Color = color;
						break;

					case "Step":
						// The step label is only shown for armor and weapons.
						if (data.Category == ItemCategory.Armor || data.Category == ItemCategory.Weapon)
						{
							ctrl.IsVisible = true;
							var step = ctrl as dfLabel;
							step.Text = Util.GetItemGradeStep(data.Step);
						}
						else
							ctrl.IsVisible = false;
						break;
				}
			}
		}

		/// <summary>
		/// Ability 데이터를 ScrollPanel에 올림.
		/// </summary>
		protected void SetAbilityField(string icon, string field, string value)
		{
            // Adds a row built from ability_prefab, with signal events off. It sets the Ability
            // label to the localized field name, the Value label to the preformatted text and the
            // Sprite to the icon name.
            dfControl obj = ability.AddPrefab(ability_prefab);
			obj.AllowSignalEvents = false;

			for (int i = 0, count = obj.Controls.Count; i < count; ++i)
			{
				var ctrl = obj.Controls[i];

				switch (ctrl.name)
				{
					case "Ability":
						var type_ab = ctrl as dfLabel;
						type_ab.Text = Util.LocalizedNameString(field);
						break;

					case "Value":
						var value_ab = ctrl as dfLabel;
						value_ab.Text = value;
						break;

					case "Sprite":
						var icon_ab = ctrl as dfSprite;
						icon_ab.SpriteName = icon;
						break;
				}
			}
		}

		/// <summary>
		/// Adds one fixed skill-point row. A locked slot shows the skill name in orange plus a
		/// grade requirement: SKILL2NEEDGRADE for slot 1 and SKILL3NEEDGRADE for any other slot. An
		/// unlocked slot shows the tooltip with the value at `point`. When that value differs from
		/// the value at `prev`, the tooltip instead gets the INCREASESTATUS text with the current
		/// value and the difference.
		/// </summary>
		private void SetSkillPoint(int slot, bool is_lock, SkillType type, int point, int prev)
		{
			dfControl obj = skill.AddPrefab(default_prefab);
			obj.AllowSignalEvents = false;

			Ability ability_variable = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);
			Ability prev_variable = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), prev);

			for (int i = 0, count = obj.Controls.Count; i < count; ++i)
			{
				var ctrl = obj.Controls[i];

				switch (ctrl.name)
				{
					case "Icon":
						var icon = ctrl as dfSprite;
                        var skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
						icon.SpriteName = skill_data.IconName;
						break;

					case "Description":
						var desc = ctrl as dfLabel;
						if (is_lock)
						{
							desc.Text = string.Concat("[color #FFA500]", Util.LocalizedNameString(type.ToString()), "[/color]\n",
								slot == 1 ? Util.LocalizedContentsString("SKILL2NEEDGRADE") : Util.LocalizedContentsString("SKILL3NEEDGRADE"));
						}
						else
						{
							// If prev_variable is null the difference is treated as 0, so only the
							// plain current value is shown.
							float diff = prev_variable == null ? 0f : ability_variable.GetSkillValue(type) - prev_variable.GetSkillValue(type);

							if (diff != 0f)
							{
								// LeechingHp values are rounded with ReviseFloatError(3), while
								// other skills use the default overload.
								if (type == SkillType.LeechingHp)
									desc.Text = string.Format(Util.LocalizedTooltipString(type.ToString()),
										string.Format(Util.LocalizedContentsString("INCREASESTATUS"), ability_variable.GetSkillValue(type).ReviseFloatError(3), diff.ReviseFloatError(3), ')'));
								else
									desc.Text = string.Format(Util.LocalizedTooltipString(type.ToString()),
										string.Format(Util.LocalizedContentsString("INCREASESTATUS"), ability_variable.GetSkillValue(type).ReviseFloatError(), diff.ReviseFloatError(), ')'));
							}
							else
							{
								if (type == SkillType.LeechingHp)
									desc.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), ability_variable.GetSkillValue(type).ReviseFloatError(3));
								else
									desc.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), ability_variable.GetSkillValue(type).ReviseFloatError());
							}
						}
						break;

					// Hiding Bonus marks this as a fixed slot row. Random bonus rows show Bonus
					// instead.
					case "Bonus":
						ctrl.IsVisible = false;
						break;
				}
			}

			AbilityCalculator.RefundAbilityVariable(ability_variable);
			AbilityCalculator.RefundAbilityVariable(prev_variable);
		}

		/// <summary>
		/// Adds a random bonus skill row with the Bonus marker visible. It shows the skill's
		/// tooltip value at `point`, then inserts " +point" before every "[/color]" tag in the
		/// text. Example: with point 3, "...[/color]" becomes "... +3[/color]".
		/// </summary>
		private void SetRandomSkillPoint(SkillType type, int point)
		{
			dfControl obj = skill.AddPrefab(default_prefab);
			obj.AllowSignalEvents = false;

			Ability ability_variable = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);

			for (int i = 0, count = obj.Controls.Count; i < count; ++i)
			{
				var ctrl = obj.Controls[i];

				switch (ctrl.name)
				{
					case "Icon":
						var icon = ctrl as dfSprite;

						// For InvalidSkillType the icon sprite is left as the prefab had it.
						if (type != BMNet.SkillType.InvalidSkillType)
						{
							var skill_data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
							icon.SpriteName = skill_data.IconName;
						}
						break;

					case "Description":
						var desc = ctrl as dfLabel;
						string str = string.Empty;

						if (type == SkillType.LeechingHp)
							str = string.Format(Util.LocalizedTooltipString(type.ToString()), ability_variable.GetSkillValue(type).ReviseFloatError(3));
						else
							str = string.Format(Util.LocalizedTooltipString(type.ToString()), ability_variable.GetSkillValue(type).ReviseFloatError());

						desc.Text = str.Replace("[/color]", " +" + point + "[/color]");
						break;

					case "Bonus":
						ctrl.IsVisible = true;
						break;
				}
			}

			AbilityCalculator.RefundAbilityVariable(ability_variable);
		}

		/// <summary>
		/// Adds one shard-socket row. A null shard gets a white color, keeps the prefab icon, has
		/// its grade hidden and reads EMPTYSLOT, unless the row is locked, in which case it reads
		/// LOCKSLOT. For a shard, only the first entry of its SkillPoints lookup is described. An
		/// entry of InvalidSkillType is also shown as EMPTYSLOT.
		/// </summary>
		private void SetShardSkillPoint(byte slot, SDataItem shard, bool is_lock)
		{
			dfControl obj = skill.AddPrefab(shard_prefab);
			obj.AllowSignalEvents = false;

			SDataItemLookup.SkillPoint skill_point_ = null;
			Color32 color;

			if (shard != null)
			{
				skill_point_ = shard.Lookup.SkillPoints[0];
				color = Util.GetItemGradeColor(shard.Grade);
			}
			else
				color = Color.white;

			for (int i = 0, count = obj.Controls.Count; i < count; ++i)
			{
				var ctrl = obj.Controls[i];

				switch (ctrl.name)
				{
					case "Icon":
						var icon = ctrl as dfSprite;

						if (shard != null)
							icon.SpriteName = shard.IconName;
						break;

					case "Description":
						var desc = ctrl as dfLabel;

						if (is_lock)
							desc.Text = Util.LocalizedNameString("LOCKSLOT");
						else
						{
							if (shard != null)
							{
								if (skill_point_.Type != SkillType.InvalidSkillType)
								{
									Ability variable = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill_point_.Type), skill_point_.Value);

									if (skill_point_.Type == SkillType.LeechingHp)
										desc.Text = string.Format(Util.LocalizedTooltipString(skill_point_.Type.ToString()), variable.GetSkillValue(skill_point_.Type).ReviseFloatError(3));
									else
										desc.Text = string.Format(Util.LocalizedTooltipString(skill_point_.Type.ToString()), variable.GetSkillValue(skill_point_.Type).ReviseFloatError());

									// The temporary Ability for the shard's skill is returned
									// right after its value is formatted.
									AbilityCalculator.RefundAbilityVariable(variable);
								}
								else
									desc.Text = Util.LocalizedNameString("EMPTYSLOT");
							}
							else
								desc.Text = Util.LocalizedNameString("EMPTYSLOT");
						}
						break;

					// The Lock overlay is visible exactly when the row is locked.
					case "Lock":
						if (is_lock)
							ctrl.IsVisible = true;
						else
							ctrl.IsVisible = false;
						break;

					case "Grade":
						if (shard != null)
						{
							var grade = ctrl as dfLabel;
							// Shard grades are shown with transcendence level 0.
							grade.Text = Util.GetItemGradeString(shard.Grade, 0);
							grade.Color = color;
						}
						else
							ctrl.IsVisible = false;
						break;
				}
			}
		}

		/// <summary>
		/// Walks three fixed slots and reads index i of both items' SkillPoints lookups, so each
		/// lookup needs at least three entries. Slots whose reward type is InvalidSkillType get no
		/// row. Each row compares the reward's point value with the previous item's value in the
		/// same slot.
		/// </summary>
		protected void SetDefaultItemSkillPoint(SDataItem prev_data, SDataItem item_data)
		{
			for (byte i = 0; i < 3; ++i)
			{
				SDataItemLookup.SkillPoint prev_skill_point = prev_data.Lookup.SkillPoints[i];
				SDataItemLookup.SkillPoint item_skill_point = item_data.Lookup.SkillPoints[i];

				if (item_skill_point.Type != SkillType.InvalidSkillType)
				{
					if (item_data.Category == ItemCategory.Armor || item_data.Category == ItemCategory.Weapon)
					{
						// For armor and weapons, slot 0 is always open, slot 1 needs grade 11 or
						// higher and slot 2 needs grade 21 or higher. Example: grade 15 opens
						// slots 0 and 1 and locks slot 2. Other categories are never locked.
						bool is_lock = !(i == 0 || (i == 1 && item_data.Grade >= 11) || (i == 2 && item_data.Grade >= 21));
						SetSkillPoint(i, is_lock, item_skill_point.Type, item_skill_point.Value, prev_skill_point.Value);
					}
					else
						SetSkillPoint(i, false, item_skill_point.Type, item_skill_point.Value, prev_skill_point.Value);
				}
			}
		}

		/// <summary>
		/// Adds one bonus row for each entry in the inventory's items_skill list whose skill_index
		/// maps to a valid SkillType. The entry's skill_point is passed as the bonus amount.
		/// </summary>
		protected void SetRandomSkillPoint(InventoryData inven)
		{
            int inven_skill_count = inven.items_skill.Count;

			for (byte i = 0; i < inven_skill_count; ++i)
			{
                SkillData reward = inven.items_skill[i];
                SkillType type = (SkillType)reward.skill_index;

                if (type != SkillType.InvalidSkillType)
				{
                    int prev_point = reward.skill_point;
					SetRandomSkillPoint(type, prev_point);
				}
			}
		}

		/// <summary>
		/// Row count is the larger of the socket count and the item's LimitShardSlot. Example: 2
		/// sockets and a limit of 4 give 4 rows. Rows 0 and 1 come from the sockets, with
		/// socket_index 0 shown as an empty open slot, and rows 2 and 3 are locked. If there are
		/// more sockets than the limit, every socket is shown and none is locked.
		/// </summary>
		protected void SetShardSkillPoint(InventoryData inven, SDataItem item_data)
		{
            int extra_slot = Mathf.Max(inven.items_socket.Count, item_data.LimitShardSlot);

			for (int i = 0; i < extra_slot; ++i)
			{
                if (inven.items_socket.Count > i)
				{
                    var prev_shard = inven.items_socket[i];

                    if (prev_shard.socket_index != 0)
					{
                        SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(prev_shard.socket_index);
                        SetShardSkillPoint(0, data, false);
					}
					else
                        SetShardSkillPoint(0, null, false);
				}
				else
					SetShardSkillPoint(0, null, true);
			}
		}

		/// <summary>
		/// Sends "Play" to the components on the item panel's GameObject through Unity's
		/// SendMessage. It then plays the particle on the first child's transform, so the item
		/// panel must have at least one child.
		/// </summary>
		protected void StartReward()
		{
			item.SendMessage("Play");
			Util.PlayParticle("Particle/UI/UI_Reinforce_01", item.Controls[0].CachedTransform);
		}

		/// <summary>
		/// Resets the Escape hook before anything else, then runs the callback while the rows still
		/// exist. Only after that does it remove the rows and hide the panel.
		/// </summary>
		public void Close()
		{
			CampMgr.Instance.Escape = null;

			if (receiver != null)
				receiver();

			Clear();
			this.panel.IsVisible = false;
		}

		/// <summary>
		/// Removes every row from both scroll panels and drops the prefab references, so another
		/// Init must reload them through SetPrefab. Called alone, it leaves the panel visible and
		/// the callback set.
		/// </summary>
		public void Clear()
		{
			Util.AllRemoveChildControl(ability);
			Util.AllRemoveChildControl(skill);

			ability_prefab = null;
			default_prefab = null;
			shard_prefab = null;
		}
	}
}
