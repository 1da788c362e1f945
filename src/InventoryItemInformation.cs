/*
 * Fills the inventory item detail panel and decides which action buttons apply to the selected
 * item. SetInformation looks up the item definition, fills the shared ability and common sections,
 * then enables or shows each button from the item's category, type, upgrade data and lock state,
 * and advances the camp tutorial when one is running. SetSkillPoint adds one skill row per call,
 * showing a locked requirement, a bonus line with an upgrade button, or a plain skill value. The
 * upgrade button sends the row's skill type back to the Barracks section.
 */
namespace Ire
{
    using BMNet;
    using System;
    using UnityEngine;

    public class InventoryItemInformation : ItemInformation
    {
        public dfButton lock_button;
        public dfButton equip_button;
        public dfButton upgrade_button;
        public dfButton disassemble_button;
        public dfButton sell_button;
        public dfButton set_button;
        public dfButton appraise_button;
        public dfButton use_button;
        public dfButton reforge_button;

        /// <summary>
        /// When the current camp section's info tab strip is on its first tab, the second tab page
        /// is hidden and its content cleared before the base panel is cleared.
        /// </summary>
        public override void Clear()
        {
            if (CampMgr.Instance.CurSection != null)
            {
                Barracks barracks = CampMgr.Instance.CurSection as Barracks;
                if (barracks.infoTabController.strip.SelectedIndex == 0)
                {
                    barracks.infoTabController.strip.TabPages.Controls[1].IsVisible = false;
                    barracks.infoTabController.Controls[1].Clear();
                }
            }
            base.Clear();
        }

        /// <summary>
        /// Clears first, then reloads the ability row prefab, the default skill row prefab and the
        /// shard skill row prefab used by the row builders.
        /// </summary>
        protected override void Init()
        {
            this.Clear();
            this.ability.IsVisible = true;
            this.skills.IsVisible = true;
            this.name_label.Text = string.Empty;
            this.description_label.Text = string.Empty;
            this.ability_prefab = ResourcesMgr.LoadResource("UI/Camp/Ability") as GameObject;
            this.default_prefab = ResourcesMgr.LoadResource("UI/Camp/InventorySkillPoint") as GameObject;
            this.shard_prefab = ResourcesMgr.LoadResource("UI/Camp/ShardSkillPoint") as GameObject;
        }

        private void OnUpgradeSkillPoint<T>(T data)
        {
        }

        public void PlayChangeSkillParticle()
        {
            Util.PlayParticle("Particle/UI/UI_Reforging_Skill_01", this.skills.CachedTransform);
        }

        /// <summary>
        /// Only plays the skill reforge particle over the skills container.
        /// </summary>
        public void Reforging()
        {
            this.PlayChangeSkillParticle();
        }

        /// <summary>
        /// Button rules depend on the definition found from the inventory entry's item_index,
        /// combined with the entry's own lock state, sockets and transcendence level.
        /// </summary>
        protected override void SetInformation(InventoryData inven)
        {
            SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index, false);
            if ((item.Category != ItemCategory.SHARD) || (item.Category == ItemCategory.RELIC))
            {
                this.SetAbilityInfo(item, inven);
            }
            this.SetCommonInformation(item, inven.transcendence_level);
            Barracks barracks = CampMgr.Instance.CurSection as Barracks;
            this.reforge_button.IsEnabled = (item.Category == ItemCategory.WEAPON) || (item.Category == ItemCategory.ARMOR) || (item.Category == ItemCategory.ACCESSORY);
            // Chained assignment: the lock button's visibility and the equip button's enabled
            // state both copy the reforge rule, so only weapons, armor and accessories count as
            // equipment here.
            this.equip_button.IsEnabled = this.lock_button.IsVisible = this.reforge_button.IsEnabled;
            // Upgrade is offered if any upgrade route applies: an upgrade index, compose value,
            // filled sockets, shard slot limit, bonus reset or transcendence index.
            this.upgrade_button.IsEnabled = (item.UpgradeIndex != 0) || (((item.Compose > 0) || (inven.items_socket.Count > 0)) || ((item.LimitShardSlot > 0) || (item.BonusReset != 0))) || (item.TranscendenceIndex != 0);
            this.disassemble_button.IsEnabled = (item.Disassemble == 1) && !inven.is_lock;
            this.sell_button.IsEnabled = !inven.is_lock;
            // The set button also needs the current section to be Barracks in preset mode.
            this.set_button.IsEnabled = this.equip_button.IsEnabled && barracks.IsPreset;
            // Non-equipment shows a count of owned against MaxCount in place of equip features.
            this.item_count.IsVisible = !this.equip_button.IsEnabled;
            if (this.item_count.IsVisible)
            {
                this.item_count.Text = Util.AppendString(new object[] { Player.Instance.InvenMgr.GetOwnItemCount(item.Index), " / ", item.MaxCount });
            }
            this.item_grade.Text = Util.GetItemGradeString(item.Grade, inven.transcendence_level);
            this.item_grade.Color = Util.GetItemGradeColor(item.Grade);
            this.appraise_button.IsVisible = item.Type == ItemType.UPGRADEVARIABLE;
            // Skill-experience items and one fixed item index get a use button; the next line
            // hides the equip button for exactly those and for appraisable items.
            this.use_button.IsVisible = (item.Type == ItemType.SKILLEXPUPITEM) || (item.Index == 0x17CAA);
            this.equip_button.IsVisible = ((item.Type != ItemType.UPGRADEVARIABLE) && (item.Type != ItemType.SKILLEXPUPITEM)) && (item.Index != 0x17CAA);
            this.lock_button.BackgroundSprite = !inven.is_lock ? "Icon_ItemUnlock_001" : "Icon_ItemLock_001";
            if (CampMgr.Instance.IsTutorial)
            {
                // One specific tutorial step plays its paragraph; every other step advances the
                // overlay.
                if (CampMgr.Instance.Tutorial_Index == 0x2DC1C)
                {
                    CampMgr.Instance.PlayTutorialParagraph();
                }
                else
                {
                    CampMgr.Instance.NextTutorialOverlay();
                }
            }
        }

        /// <summary>
        /// Adds a row from the default prefab. A locked slot shows the grade it needs, slot -1 is a
        /// bonus row whose value text gets "+point" and an upgrade button, and any other slot shows
        /// the skill's plain value. Rows take input but have AllowSignalEvents turned off.
        /// </summary>
        protected override void SetSkillPoint(int slot, bool is_lock, SkillType type, int point)
        {
            dfControl control = this.skills.AddPrefab(this.default_prefab);
            control.IsInteractive = true;
            control.AllowSignalEvents = false;
            int count = control.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl child = control.Controls[i];
                string name = child.name;
                switch (name)
                {
                    case "Icon":
                    {
                        dfSprite sprite = child as dfSprite;
                        if (type != SkillType.NONE)
                        {
                            SDataSkill skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
                            sprite.SpriteName = skill.IconName;
                        }
                        continue;
                    }
                    case "Description":
                    {
                        dfLabel label = child as dfLabel;
                        if (is_lock)
                        {
                            // Slot 1 shows the second skill requirement text; any other locked
                            // slot shows the third one.
                            object[] parts = new object[] { "[color #FFA500]", Util.LocalizedNameString(type.ToString()), "[/color]\n", (slot == 1) ? Util.LocalizedContentsString("SKILL2NEEDGRADE") : Util.LocalizedContentsString("SKILL3NEEDGRADE") };
                            label.Text = Util.AppendString(parts);
                        }
                        else if (slot == -1)
                        {
                            Ability skillAbility = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);
                            string str = string.Empty;
                            if (type == SkillType.PHOBIA1)
                            {
                                // PHOBIA1 passes 3 to ReviseFloatError where every other skill
                                // passes 2.
                                str = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skillAbility.GetSkillValue(type), 3));
                            }
                            else
                            {
                                str = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skillAbility.GetSkillValue(type), 2));
                            }
                            // Replace acts on every "[/color]" in the tooltip, so each coloured
                            // segment gets " +point" inserted before its closing tag.
                            label.Text = str.Replace("[/color]", Util.AppendString(new object[] { " +", point, "[/color]" }));
                            // The Ability is handed to RefundAbilityVariable once its value has
                            // been read and is not used afterwards.
                            AbilityCalculator.RefundAbilityVariable(skillAbility);
                        }
                        else
                        {
                            Ability ability = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);
                            if (type == SkillType.PHOBIA1)
                            {
                                label.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(ability.GetSkillValue(type), 3));
                            }
                            else
                            {
                                label.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(ability.GetSkillValue(type), 2));
                            }
                            AbilityCalculator.RefundAbilityVariable(ability);
                        }
                        continue;
                    }
                    case "Bonus":
                        // The Bonus marker shows on regular and locked slots and is hidden on the
                        // slot -1 bonus row.
                        child.IsVisible = slot != -1;
                        continue;

                    case "Upgrade":
                        if (slot != -1)
                        {
                            child.IsVisible = false;
                        }
                        else
                        {
                            // The upgrade button appears only when an upgrade entry exists for the
                            // row's current point value.
                            SDataBonusPassiveUpgrade upgrade = SystemDataMgr.Instance.UpgradeBonusPassiveMgr.Find(point);
                            if (upgrade != null)
                            {
                                child.IsVisible = true;
                                ButtonDataBinding component = child.GetComponent<ButtonDataBinding>();
                                component.click_binding = new Action<object>(this.UpgradeSkillPoint<object>);
                                component.data = type;
                            }
                            else
                            {
                                child.IsVisible = false;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The bound data is a boxed SkillType; ToString yields its enum name, and Enum.Parse turns
        /// that name back into the value passed to UpgradeBonusSkill.
        /// </summary>
        public void UpgradeSkillPoint<T>(T data)
        {
            Barracks barracks = CampMgr.Instance.CurSection as Barracks;
            barracks.UpgradeBonusSkill((SkillType) Enum.Parse(typeof(SkillType), data.ToString()));
        }
    }
}
