/*
 * Builds a detail popup for one rewarded inventory item. Public Init registers Close as the escape
 * handler, stores the callback and loads three row prefabs. When the reward has items, it fills
 * the header, adds a row to the ability panel for each nonzero stat, and adds rows to the skill
 * panel for the item's fixed skill slots, its random skills and its shard sockets, then plays the
 * reveal effect. Close runs the stored callback, then Clear removes every row and drops the prefab
 * references, so Init must run again before the popup is reused.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class DetailRewardConfirm : MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel title;
		public dfPanel item;
		public dfScrollPanel ability;
		public dfScrollPanel skill;

		/// <summary>
		/// Callback run by Close before the rows are cleared; null is allowed and simply skipped.
		/// </summary>
		private System.Action receiver;

		/// <summary>
		/// Row templates set by SetPrefab and nulled by Clear; SetAbilityField, SetSkillPoint and
		/// the shard row builder instantiate them, so those only work between Init and Clear.
		/// </summary>
		protected GameObject ability_prefab;
		protected GameObject default_prefab;
		protected GameObject shard_prefab;
		/// <summary>
		/// Virtual, so a subclass can load other resources; called once from the protected Init.
		/// </summary>
		protected virtual void SetPrefab()
		{
			default_prefab = ResourcesMgr.LoadResource("UI/Camp/ShopRewardSkillPoint") as GameObject;
			shard_prefab   = ResourcesMgr.LoadResource("UI/Camp/ShopRewardShardSkillPoint") as GameObject;
			ability_prefab = ResourcesMgr.LoadResource("UI/Camp/ShopRewardAbility") as GameObject;
		}
		/// <summary>
		/// Shared setup: escape handler, title, prefabs and callback. It does not show the panel;
		/// SetControl does that.
		/// </summary>
		protected void Init(string title, System.Action receiver)
		{
			// ESC 오브젝트
			CampMgr.Instance.Escape = Close;

			// 보상 타이틀
			this.title.Text = title;

			// 보상 프리팹 세팅
			SetPrefab();

			this.receiver = receiver;
		}
		public void Init(string title, BMNet.InventoryData reward, System.Action receiver)
		{
			// ESC 오브젝트
			CampMgr.Instance.Escape = Close;

			// initialize
			Init(title, receiver);

			// With an item_count of zero or less, no rows are built and the panel is not made
			// visible, but the title, callback and escape handler are already set.
			if( 0 < reward.item_count )
			{
				// 기본 정보
				SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index);
				SetControl(reward, data);

				// 능력치 정보
				SetAbility(ability, reward);

				// 스킬 정보
				SetDefaultItemSkillPoint(data);
				// Each builder appends to the skill panel in call order, so rows appear as fixed
				// slots, then random skills, then shard sockets.
				SetRandomSkillPoint(reward);
				SetShardSkillPoint(reward, data);
				
				StartReward();
			}
		}
		/// <summary>
		/// 능력치 추가 정보
		/// </summary>
		private void SetAbility(dfScrollPanel panel, InventoryData inven)
		{
			// Both Ability objects are handed back through RefundAbilityVariable at the end of
			// this method, so every read of them has to come before that.
			Ability ability_info = AbilityCalculator.GetItemAbility(inven);
			Ability transcendence_bonus = AbilityCalculator.GetTranscendenceAbility(inven);
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
			// Each stat gets a row only when its base value is nonzero, and the transcendence
			// bonus is appended in parentheses only when it is positive. For example, a base of
			// 120 with a bonus of 15 gives the formatted 120, then " (+", the formatted 15 and
			// ")"; with a bonus of 0 only the formatted 120 is shown.
			if(0.0f != ability_info.AttackPower )
			{
				if( 0.0f < transcendence_bonus.AttackPower )
				{
					SetAbilityField("Icon_Stat_AttackPower", "ATTACKPOWER", Util.AppendString(Util.ConvertNumberForm(ability_info.AttackPower), " (+", Util.ConvertNumberForm(transcendence_bonus.AttackPower), ')'));
				}
				else
				{
					SetAbilityField("Icon_Stat_AttackPower", "ATTACKPOWER", Util.ConvertNumberForm(ability_info.AttackPower));
				}
			}
			if( 0.0f != ability_info.ElementPower )
			{
				if( 0.0f < transcendence_bonus.ElementPower )
				{
					// The icon name is built from the item's element type as "Icon_Stat_" + type +
					// "Power", and the type's ToString is used as the localization key for the
					// label.
					SetAbilityField(Util.AppendString("Icon_Stat_", item.Ability.ElementType, "Power"), item.Ability.ElementType.ToString(), Util.AppendString(Util.ConvertNumberForm(ability_info.ElementPower), " (+", Util.ConvertNumberForm(transcendence_bonus.ElementPower), ')'));
				}
				else
				{
					SetAbilityField(Util.AppendString("Icon_Stat_", item.Ability.ElementType, "Power"), item.Ability.ElementType.ToString(), Util.ConvertNumberForm(ability_info.ElementPower));
				}
			}
			if( 0.0f != ability_info.AbnormalPower )
			{
				if( 0.0f < transcendence_bonus.AbnormalPower )
				{
					SetAbilityField(Util.AppendString("Icon_Stat_", item.Ability.AbnormalType, "Power"), item.Ability.AbnormalType.ToString(), Util.AppendString(Util.ConvertNumberForm(ability_info.AbnormalPower), " (+", Util.ConvertNumberForm(transcendence_bonus.AbnormalPower), ')'));
				}
				else
				{
					SetAbilityField(Util.AppendString("Icon_Stat_", item.Ability.AbnormalType, "Power"), item.Ability.AbnormalType.ToString(), Util.ConvertNumberForm(ability_info.AbnormalPower));
				}
			}
			if( 0.0f != ability_info.DefensePower )
			{
				if( 0.0f < transcendence_bonus.DefensePower )
				{
					SetAbilityField("Icon_Stat_DefensePower", "DEFENSEPOWER", Util.AppendString(Util.ConvertNumberForm(ability_info.DefensePower), " (+", Util.ConvertNumberForm(transcendence_bonus.DefensePower), ')'));
				}
				else
				{
					SetAbilityField("Icon_Stat_DefensePower", "DEFENSEPOWER", Util.ConvertNumberForm(ability_info.DefensePower));
				}
			}
			// Critical rate is formatted with ReviseFloatError instead of ConvertNumberForm, and a
			// percent sign follows both the base value and the bonus.
			if( 0 != ability_info.CriticalRate )
			{
				if( 0 < transcendence_bonus.CriticalRate )
				{
					SetAbilityField("Icon_Stat_CriticalRate", "CRITICALRATE", Util.AppendString(Util.ReviseFloatError(ability_info.CriticalRate), "% (+", Util.ReviseFloatError(transcendence_bonus.CriticalRate), "%)"));
				}
				else
				{
					SetAbilityField("Icon_Stat_CriticalRate", "CRITICALRATE", Util.AppendString(Util.ReviseFloatError(ability_info.CriticalRate), '%'));
				}
			}
			// Force and Stability use the fixed icon names "AddForce" and "AddStability" rather
			// than an Icon_Stat_ sprite.
			if( 0 != ability_info.Force )
			{
				if( 0 < transcendence_bonus.Force )
				{
					SetAbilityField("AddForce", "FORCE", Util.AppendString(Util.ConvertNumberForm(ability_info.Force), " (+", Util.ConvertNumberForm(transcendence_bonus.Force), ')'));
				}
				else
				{
					SetAbilityField("AddForce", "FORCE", Util.ConvertNumberForm(ability_info.Force));
				}
			}
			if( 0 != ability_info.Stability )
			{
				if( 0 < transcendence_bonus.Stability )
				{
					SetAbilityField("AddStability", "STABILITY", Util.AppendString(Util.ConvertNumberForm(ability_info.Stability), " (+", Util.ConvertNumberForm(transcendence_bonus.Stability), ')'));
				}
				else
				{
					SetAbilityField("AddStability", "STABILITY", Util.ConvertNumberForm(ability_info.Stability));
				}
			}
			if( 0.0f != ability_info.FireResist )
			{
				if( 0.0f < transcendence_bonus.FireResist )
				{
					SetAbilityField("Icon_Stat_FireResist", "FIRERESIST", Util.AppendString(Util.ConvertNumberForm(ability_info.FireResist), " (+", Util.ConvertNumberForm(transcendence_bonus.FireResist), ')'));
				}
				else
				{
					SetAbilityField("Icon_Stat_FireResist", "FIRERESIST", Util.ConvertNumberForm(ability_info.FireResist));
				}
			}
			if( 0.0f != ability_info.WindResist )
			{
				if( 0.0f < transcendence_bonus.WindResist )
				{
					SetAbilityField("Icon_Stat_WindResist", "WINDRESIST", Util.AppendString(Util.ConvertNumberForm(ability_info.WindResist), " (+", Util.ConvertNumberForm(transcendence_bonus.WindResist), ')'));
				}
				else
				{
					SetAbilityField("Icon_Stat_WindResist", "WINDRESIST", Util.ConvertNumberForm(ability_info.WindResist));
				}
			}
			if( 0.0f != ability_info.ElectronicResist )
			{
				if( 0.0f < transcendence_bonus.ElectronicResist )
				{
					SetAbilityField("Icon_Stat_ElectronicResist", "ELECTRONICRESIST", Util.AppendString(Util.ConvertNumberForm(ability_info.ElectronicResist), " (+", Util.ConvertNumberForm(transcendence_bonus.ElectronicResist), ')'));
				}
				else
				{
					SetAbilityField("Icon_Stat_ElectronicResist", "ELECTRONICRESIST", Util.ConvertNumberForm(ability_info.ElectronicResist));
				}
			}
			if( 0.0f != ability_info.DarknessResist )
			{
				if( 0.0f < transcendence_bonus.DarknessResist )
				{
					SetAbilityField("Icon_Stat_DarknessResist", "DARKNESSRESIST", Util.AppendString(Util.ConvertNumberForm(ability_info.DarknessResist), " (+", Util.ConvertNumberForm(transcendence_bonus.DarknessResist), ')'));
				}
				else
				{
					SetAbilityField("Icon_Stat_DarknessResist", "DARKNESSRESIST", Util.ConvertNumberForm(ability_info.DarknessResist));
				}
			}
			// Returned only after every stat has been checked.
			AbilityCalculator.RefundAbilityVariable(ability_info);
			AbilityCalculator.RefundAbilityVariable(transcendence_bonus);
		}
		/// <summary>
		/// 아이템 기본 정보
		/// </summary>
		protected virtual void SetControl(InventoryData reward, SDataItem data)
		{
			// The panel becomes visible only here, so it appears only for rewards with items.
			panel.IsVisible = true;

			Color32 item_color = Util.GetItemGradeColor(data.Grade);
			// Child controls are matched by name, and children with any other name are left
			// untouched.
			for( int i = 0, size = item.Controls.Count; i < size; i++ )
			{
				dfControl control = item.Controls[i];

				switch( control.name )
				{
				case "Name":
					dfLabel name = control as dfLabel;
					name.Text  = Util.LocalizedNameString(data.Localize);
					name.Color = item_color;
					break;
				case "Count":
					// The count label appears only for stackable items whose MaxCount is above 1,
					// as "x" plus item_count, e.g. "x5".
					if( 1 < data.MaxCount )
					{
						dfLabel count = control as dfLabel;
						count.IsVisible = true;
						count.Text = Util.AppendString('x', reward.item_count);
					}
					else
					{
						control.IsVisible = false;
					}
					break;
				case "Icon":
					dfSprite icon = control as dfSprite;
					icon.SpriteName = data.IconName;
					break;
				case "IconBack":
					dfSprite back = control as dfSprite;
					back.SpriteName = Util.GetItemRarityFrame(data.Rarity);
					break;
				case "Grade":
					dfLabel grade = control as dfLabel;
					// The grade text also takes the reward's transcendence level, unlike the shard
					// rows, which pass 0.
					grade.Text  = Util.GetItemGradeString(data.Grade, reward.transcendence_level);
					grade.Color = item_color;
					break;
				case "Step":
					// The step label is shown only for weapons and armor and is hidden for every
					// other category.
					if( data.Category == ItemCategory.eEquip_Weapon || data.Category == ItemCategory.eEquip_Armor )
					{
						control.IsVisible = true;
						dfLabel step = control as dfLabel;
						step.Text  = Util.GetItemGradeStep(data.Step);
					}
					else
					{
						control.IsVisible = false;
					}
					break;
				}
			}
		}
		/// <summary>
		/// Appends one row to the ability panel, so the order of calls sets the row order. Signal
		/// events are switched off on the new row.
		/// </summary>
		protected void SetAbilityField(string icon, string field, string value)
		{
			dfControl prefab = ability.AddPrefab(this.ability_prefab);
			prefab.AllowSignalEvents = false;
			for( int i = 0, size = prefab.Controls.Count; i < size; i++ )
			{
				dfControl control = prefab.Controls[i];

				switch( control.name )
				{
				case "Ability":
					dfLabel name = control as dfLabel;
					name.Text  = Util.LocalizedNameString(field);
					break;
				case "Value":
					dfLabel details = control as dfLabel;
					details.Text  = value;
					break;
				case "Sprite":
					dfSprite sprite = control as dfSprite;
					sprite.SpriteName = icon;
					break;
				}
			}
		}
		/// <summary>
		/// slot is 0 to 2 for the item's fixed skill slots and -1 for random skills. is_lock
		/// replaces the effect text with a grade requirement. The skill Ability is computed from
		/// the skill data and point and handed back at the end.
		/// </summary>
		private void SetSkillPoint(int slot, bool is_lock, SkillType type, int point)
		{
			dfControl prefab = skill.AddPrefab(this.default_prefab);
			prefab.AllowSignalEvents = false;
			Ability skill_ability_info = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);

			for( int i = 0, size = prefab.Controls.Count; i < size; i++ )
			{
				dfControl control = prefab.Controls[i];

				switch( control.name )
				{
				case "Icon":	// 스킬 아이콘
					dfSprite icon = control as dfSprite;
					// For SkillType.NONE the prefab's default icon is kept.
					if( type != SkillType.NONE )
					{
						SDataSkill skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
						icon.SpriteName = skill.IconName;
					}
					break;
				case "Description":	// 스킬 설명
					dfLabel desc = control as dfLabel;
					if( is_lock )
					{
						// Locked text shows the skill name in orange, then a requirement line:
						// slot 1 uses SKILL2NEEDGRADE and any other locked slot uses
						// SKILL3NEEDGRADE. SetDefaultItemSkillPoint only locks slots 1 and 2.
						desc.Text = Util.AppendString("[color #FFA500]", Util.LocalizedNameString(type.ToString()), "[/color]\n", ( slot != 1 ) ? Util.LocalizedContentsString("SKILL3NEEDGRADE") : Util.LocalizedContentsString("SKILL2NEEDGRADE"));
					}
					else if( slot == -1 )
					{
						string skill_desc = string.Empty;
						// The fire-attack skill value goes to ReviseFloatError with the extra
						// argument 3, while other skills use the default call.
						if( type == SkillType.SUB_EQUIP_WEAPON_ELEM_FIRE_ATTACK )
						{
							skill_desc = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skill_ability_info.GetSkillValue(type), 3));
						}
						else
						{
							skill_desc = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skill_ability_info.GetSkillValue(type)));
						}
						desc.Text = skill_desc.Replace("[/color]", Util.AppendString(" +", point, "[/color]"));
					}
					else
					{
						if( type == SkillType.SUB_EQUIP_WEAPON_ELEM_FIRE_ATTACK )
						{
							desc.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skill_ability_info.GetSkillValue(type), 3));
						}
						else
						{
							desc.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skill_ability_info.GetSkillValue(type)));
						}
					}
					break;
				case "Bonus":
					// The Bonus marker is visible on fixed-slot rows and hidden on random-skill
					// rows (slot -1).
					control.IsVisible = ( slot != -1 ) ? true : false;
					break;
				}
			}
			
			AbilityCalculator.RefundAbilityVariable(skill_ability_info);
		}
		/// <summary>
		/// A null shard means an empty socket, and is_lock marks a position past the existing
		/// sockets. Only the shard's first skill point is described.
		/// </summary>
		private void SetShardSkillPoint(byte slot, SDataItem shard, bool is_lock)
		{
			dfControl prefab = skill.AddPrefab(this.shard_prefab);
			prefab.AllowSignalEvents = false;

			SDataItemLookup.SkillPoint skill_point_data = null;
			Color32 shard_color;
			if( null != shard )
			{
				skill_point_data = shard.Lookup.SkillPoints[0];
				shard_color = Util.GetItemGradeColor(shard.Grade);
			}
			else
			{
				shard_color = Color.white;
			}

			for( int i = 0, size = prefab.Controls.Count; i < size; i++ )
			{
				dfControl control = prefab.Controls[i];

				switch( control.name )
				{
				case "Icon":	// 스킬 아이콘
					dfSprite icon = control as dfSprite;
					if( null != shard )
					{
						icon.SpriteName = shard.IconName;
					}
					break;
				case "Description":
					dfLabel desc = control as dfLabel;
					if( is_lock )
					{
						desc.Text = Util.LocalizedNameString("LOCKSLOT");
					}
					else
					{
						if( null != shard )
						{
							// A shard whose first skill point has type NONE is shown as an empty
							// slot.
							if( skill_point_data.Type != SkillType.NONE )
							{
								Ability skill_ability_info = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill_point_data.Type), skill_point_data.Value);
								if( skill_point_data.Type == SkillType.SUB_EQUIP_WEAPON_ELEM_FIRE_ATTACK )
								{
									desc.Text = string.Format(Util.LocalizedTooltipString(skill_point_data.Type.ToString()), Util.ReviseFloatError(skill_ability_info.GetSkillValue(skill_point_data.Type), 3));
								}
								else
								{
									desc.Text = string.Format(Util.LocalizedTooltipString(skill_point_data.Type.ToString()), Util.ReviseFloatError(skill_ability_info.GetSkillValue(skill_point_data.Type)));
								}
								// The Ability is returned inside this branch because it is only
								// created here.
								AbilityCalculator.RefundAbilityVariable(skill_ability_info);
							}
							else
							{
								desc.Text = Util.LocalizedNameString("EMPTYSLOT");
							}
						}
						else
						{
							desc.Text = Util.LocalizedNameString("EMPTYSLOT");
						}
					}
					break;
				case "Lock":
					if( is_lock )
					{
						control.IsVisible = true;
					}
					else
					{
						control.IsVisible = false;
					}
					break;
				case "Grade":
					if( null != shard )
					{
						dfLabel grade = control as dfLabel;
						grade.Text  = Util.GetItemGradeString(shard.Grade, 0);
						grade.Color = shard_color;
					}
					else
					{
						control.IsVisible = false;
					}
					break;
				}
			}
		}
		/// <summary>
		/// Reads the item's first three skill points, so SkillPoints must hold at least three
		/// entries, and slots of type NONE are skipped. For weapons and armor, slot 0 is always
		/// open, slot 1 opens at grade 11 and slot 2 at grade 21. A grade 15 weapon shows slots 0
		/// and 1 open and slot 2 locked. Other categories never lock a slot.
		/// </summary>
		protected void SetDefaultItemSkillPoint(SDataItem item_data)
		{
			for( byte i = 0; i < 3; i++ )
			{
				SDataItemLookup.SkillPoint skill_info = item_data.Lookup.SkillPoints[i];
				if( skill_info.Type != SkillType.NONE )
				{
					if( item_data.Category == ItemCategory.eEquip_Weapon || item_data.Category == ItemCategory.eEquip_Armor )
					{
						bool is_lock = ( i == 0 || ( i == 1 && 11 <= item_data.Grade ) || ( i == 2 && 21 <= item_data.Grade ) ) ? false : true;
						SetSkillPoint(i, is_lock, skill_info.Type, skill_info.Value);
					}
					else
					{
						SetSkillPoint(i, false, skill_info.Type, skill_info.Value);
					}
				}
			}
		}
		/// <summary>
		/// Adds one row per skill stored on the inventory item. The raw skill_index is cast
		/// straight to SkillType, and entries that map to NONE are skipped.
		/// </summary>
		protected void SetRandomSkillPoint(InventoryData inven)
		{
			int size = inven.items_skill.Count;
			for( byte i = 0; i < size; i++ )
			{
				SkillData skill_info = inven.items_skill[i];
				SkillType skill = (SkillType)skill_info.skill_index;
				if( skill != SkillType.NONE )
				{
					SetSkillPoint(-1, false, skill, skill_info.skill_point);
				}
			}
		}
		/// <summary>
		/// The row count is the larger of the socket count and LimitShardSlot. A socket with index
		/// 0 shows as empty, a filled socket shows its shard, and positions past the socket count
		/// show as locked. One filled socket with a limit of 3 gives one shard row and two locked
		/// rows.
		/// </summary>
		protected void SetShardSkillPoint(InventoryData inven, SDataItem item_data)
		{
			for( int i = Mathf.Max(inven.items_socket.Count, item_data.LimitShardSlot), j = 0; j < i; j++ )
			{
				if( inven.items_socket.Count > j )
				{
					SocketData shard_info = inven.items_socket[j];
					if( 0 != shard_info.socket_index )
					{
						SDataItem shard = SystemDataMgr.Instance.ItemMgr.Find(shard_info.socket_index);
						SetShardSkillPoint((byte)0, shard, false);
					}
					else
					{
						SetShardSkillPoint((byte)0, null, false);
					}
				}
				else
				{
					SetShardSkillPoint((byte)0, null, true);
				}
			}
		}
		/// <summary>
		/// Sends "Play" to the item panel's GameObject and attaches the particle to the first child
		/// control, so the item panel needs at least one child.
		/// </summary>
		protected void StartReward()
		{
			item.SendMessage("Play");
			Util.PlayParticle("Particle/UI/UI_Reinforce_01", item.Controls[0].CachedTransform);
		}
		/// <summary>
		/// The escape handler is cleared first, then the callback runs while the rows still exist,
		/// then the rows are removed and the panel is hidden.
		/// </summary>
		public void Close()
		{
			CampMgr.Instance.Escape = null;
			if( null != receiver )
			{
				receiver();
			}
			Clear();
			panel.IsVisible = false;
		}
		/// <summary>
		/// Removes all rows from both panels and drops the prefabs, so the row builders need Init
		/// to reload them.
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
