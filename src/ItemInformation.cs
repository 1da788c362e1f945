/*
 * Fills an item-detail panel from either static item data (SDataItem) or an owned inventory entry
 * (InventoryData), covering the name, description, grade and icon, plus scrolling lists of stat
 * rows and skill/shard rows. Open, OpenForCompose and the protected SetInformation overloads pick
 * a data path, and each path builds rows from prefabs and then fills the shared header through
 * SetCommonInformation. The three prefab fields are loaded in Init and nulled in Clear, so rows
 * can only be built between an Open call and the next Close or Clear. Every Ability taken from
 * AbilityCalculator is read and then passed back through RefundAbilityVariable before the method
 * ends.
 */
namespace Ire
{
    using BMNet;
    using UnityEngine;

    public class ItemInformation : MonoBehaviour
    {
        /// <summary>
        /// Root panel whose visibility is the open/closed state; Open and OpenForCompose show it
        /// and Close hides it.
        /// </summary>
        public dfPanel panel;
        public dfSprite icon;
        public dfSprite background;
        public dfLabel rarity;
        /// <summary>
        /// Scroll list holding one ability_prefab row per non-zero stat; Clear empties it.
        /// </summary>
        public dfScrollPanel ability;
        /// <summary>
        /// Scroll list holding default-skill, random-skill and shard rows, in the order the
        /// SetAbilityInfo methods add them.
        /// </summary>
        public dfScrollPanel skills;
        public dfLabel name_label;
        public dfLabel description_label;
        public dfLabel item_grade;
        public dfLabel item_count;
        /// <summary>
        /// Template for stat rows in the ability list; it is null outside an Init–Clear window, so
        /// rows must not be added before Init has run.
        /// </summary>
        protected GameObject ability_prefab;
        /// <summary>
        /// Template for skill rows, used by SetSkillPoint and by the template form of
        /// SetRandomSkillPoint.
        /// </summary>
        protected GameObject default_prefab;
        /// <summary>
        /// Template for shard rows, used by both SetShardSkillPoint overloads that add rows.
        /// </summary>
        protected GameObject shard_prefab;

        /// <summary>
        /// Clear runs first because it removes old rows and nulls the prefabs; loading the prefabs
        /// afterwards is what leaves them set for the row builders that follow.
        /// </summary>
        protected virtual void Init()
        {
            this.Clear();
            this.ability.IsVisible = true;
            this.skills.IsVisible = true;
            this.name_label.Text = string.Empty;
            this.description_label.Text = string.Empty;
            this.ability_prefab = ResourcesMgr.LoadResource("UI/Camp/Ability") as GameObject;
            this.default_prefab = ResourcesMgr.LoadResource("UI/Camp/SkillPoint") as GameObject;
            this.shard_prefab = ResourcesMgr.LoadResource("UI/Camp/ShardSkillPoint") as GameObject;
            // While the panel is open the camp manager's Escape action closes it; Close resets it
            // to null.
            if (CampMgr.Instance != null)
            {
                CampMgr.Instance.Escape = new System.Action(this.Close);
            }
        }

        /// <summary>
        /// Resets labels and both lists; virtual so subclasses can reset extra widgets, and both
        /// Init and Close go through it.
        /// </summary>
        public virtual void Clear()
        {
            this.name_label.Text = string.Empty;
            this.description_label.Text = string.Empty;
            // Rows from an earlier item are removed here; without this, rows from successive Open
            // calls would pile up in the same list.
            Util.AllRemoveChildControl(this.ability);
            Util.AllRemoveChildControl(this.skills);
            // Scrolling back after removal makes the next item's list start at the top instead of
            // at the old offset.
            this.ability.ScrollToTop();
            this.skills.ScrollToTop();
            // Nulling the prefabs means any row-building call made after Close and before the next
            // Init has no template to instantiate.
            this.ability_prefab = null;
            this.default_prefab = null;
            this.shard_prefab = null;
        }

        /// <summary>
        /// Generic entry point: an InventoryData value takes the owned-item path with transcendence
        /// and rolled skills; anything else is treated as static item data.
        /// </summary>
        public void Open<T>(T data)
        {
            this.Init();
            this.panel.IsVisible = true;
            if (data is InventoryData)
            {
                this.SetInformation(data as InventoryData);
            }
            else
            {
                // The as-cast yields null for any T that is not an SDataItem, and the SDataItem
                // overload then reads Category from that null.
                this.SetInformation(data as SDataItem);
            }
        }

        /// <summary>
        /// Used for composition previews: stats come from the static item (with ranges), while
        /// skills and shard sockets come from the given inventory entry.
        /// </summary>
        public void OpenForCompose(SDataItem item, InventoryData inven)
        {
            this.Init();
            this.panel.IsVisible = true;
            this.SetInformation(item, inven);
        }

        /// <summary>
        /// Safe to call while already closed; it only clears the Escape hook when a camp manager
        /// exists, then hides and resets the panel.
        /// </summary>
        public void Close()
        {
            if (CampMgr.Instance != null)
            {
                CampMgr.Instance.Escape = null;
            }
            this.panel.IsVisible = false;
            this.Clear();
        }

        /// <summary>
        /// Fills the header shared by all paths; transcendence is only forwarded to the grade
        /// string, so the static path passes 0.
        /// </summary>
        protected void SetCommonInformation(SDataItem item_data, int transcendence)
        {
            Color32 item_grade_color = Util.GetItemGradeColor(item_data.Grade);
            this.icon.SpriteName = item_data.IconName;
            this.background.SpriteName = Util.GetItemRarityFrame(item_data.Rarity);
            // The rarity caption is the localized name of a key built as "Rarity" followed by the
            // rarity value.
            this.rarity.Text = Util.LocalizedNameString(Util.AppendString(new object[] { "Rarity", item_data.Rarity }));
            SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find(item_data.Localize);
            string str = local.Name;
            // ColorMarkup returns a format string with a slot for the text, so the localized name
            // ends up wrapped in the grade color.
            str = string.Format(Util.ColorMarkup((Color32) item_grade_color), str);
            // Equipment shows its grade step after the name and the plain localized contents;
            // every other category puts a computed value into the contents format string.
            if ((item_data.Category == ItemCategory.ARMOR) || (item_data.Category == ItemCategory.WEAPON))
            {
                this.name_label.Text = Util.AppendString(new object[] { str, ' ', Util.GetItemGradeStep(item_data.Step) });
                this.description_label.Text = local.Contents;
            }
            else
            {
                this.name_label.Text = str;
                // For these two shard types the contents template's {0} is filled with the item's
                // UpgradeExp.
                if ((item_data.Type == ItemType.SHARD_SELECT_SKILL) || (item_data.Type == ItemType.SHARD_EXTRACTION))
                {
                    this.description_label.Text = string.Format(local.Contents, item_data.UpgradeExp);
                }
                else
                {
                    // Only the first lookup skill point is read here, so SkillPoints must have at
                    // least one entry for every item reaching this branch.
                    SDataItemLookup.SkillPoint point = item_data.Lookup.SkillPoints[0];
                    if (point.Type != SkillType.NONE)
                    {
                        SDataSkill skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(point.Type);
                        Ability skillAbility = AbilityCalculator.GetSkillAbility(skill, point.Value);
                        // I_METEOR_1 passes 3 to ReviseFloatError where every other skill passes
                        // 2; the same split appears in every skill-text builder below.
                        if (skill.Type == SkillType.I_METEOR_1)
                        {
                            this.description_label.Text = string.Format(local.Contents, Util.ReviseFloatError(skillAbility.GetSkillValue(skill.Type), 3));
                        }
                        else
                        {
                            this.description_label.Text = string.Format(local.Contents, Util.ReviseFloatError(skillAbility.GetSkillValue(skill.Type), 2));
                        }
                        // The skill Ability is handed back only after GetSkillValue has been read
                        // into the label text.
                        AbilityCalculator.RefundAbilityVariable(skillAbility);
                    }
                    else
                    {
                        this.description_label.Text = local.Contents;
                    }
                }
            }
            // The count label is hidden on every path; this class never fills it.
            this.item_count.IsVisible = false;
            this.item_grade.Text = Util.GetItemGradeString(item_data.Grade, transcendence);
            this.item_grade.Color = Util.GetItemGradeColor(item_data.Grade);
        }

        protected virtual void SetInformation(SDataItem item)
        {
            // Rows are built for every category except CURRENCY; the UPGRADE clause adds no extra
            // case, because UPGRADE already passes the first test.
            if ((item.Category != ItemCategory.CURRENCY) || (item.Category == ItemCategory.UPGRADE))
            {
                this.SetAbilityInfo(item);
            }
            // Rows are added before the header is filled, but the two touch separate widgets, so
            // their order does not change the result.
            this.SetCommonInformation(item, 0);
        }

        /// <summary>
        /// Resolves the static item from the inventory entry's item_index and then shows the owned
        /// values, including transcendence in the grade string.
        /// </summary>
        protected virtual void SetInformation(InventoryData inven)
        {
            // The whole method relies on this lookup returning an item; everything after it reads
            // item fields directly.
            SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index, false);
            if ((item.Category != ItemCategory.CURRENCY) || (item.Category == ItemCategory.UPGRADE))
            {
                this.SetAbilityInfo(item, inven);
            }
            this.SetCommonInformation(item, inven.transcendence_level);
        }

        /// <summary>
        /// Compose path: same category test as the other overloads, but rows come from
        /// SetAbilityInfoForCompose.
        /// </summary>
        private void SetInformation(SDataItem item, InventoryData inven)
        {
            if ((item.Category != ItemCategory.CURRENCY) || (item.Category == ItemCategory.UPGRADE))
            {
                this.SetAbilityInfoForCompose(item, inven);
            }
            this.SetCommonInformation(item, inven.transcendence_level);
        }

        /// <summary>
        /// Shows the template stats of a static item. Each offensive stat gets a tooltip range from
        /// the base value up to base plus the lookup bonus; each defensive stat appears without a
        /// range. Stats equal to zero are skipped entirely.
        /// </summary>
        private void SetAbility(SDataItem item)
        {
            Ability itemAbility = AbilityCalculator.GetItemAbility(item);
            if (itemAbility.AttackPower != 0f)
            {
                // Example: AttackPower 100 with BonusAttackPower 20 gives the converted forms of
                // 100 and 120 joined by '~'; the same text is used as both the row value and the
                // tooltip range.
                string str = Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.AttackPower), '~', Util.ConvertNumberForm((float) (itemAbility.AttackPower + item.Lookup.BonusAttackPower)) });
                this.SetAbilityField("AddAttackPower", "ATTACKPOWER", str, str);
            }
            if (itemAbility.ElementPower != 0f)
            {
                string str2 = Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.ElementPower), '~', Util.ConvertNumberForm((float) (itemAbility.ElementPower + item.Lookup.BonusElementPower)) });
                // The icon name is built from the element type, e.g. "Add" + type + "Power", and
                // the localize key is the type's name.
                this.SetAbilityField(Util.AppendString(new object[] { "Add", item.Ability.ElementType, "Power" }), item.Ability.ElementType.ToString(), str2, str2);
            }
            if (itemAbility.AbnormalPower != 0f)
            {
                // Unlike the other rows, the abnormal-power values are appended as raw floats
                // without ConvertNumberForm.
                string str3 = Util.AppendString(new object[] { itemAbility.AbnormalPower, '~', itemAbility.AbnormalPower + ((float) item.Lookup.BonusAbnormalPower) });
                this.SetAbilityField(Util.AppendString(new object[] { "Add", item.Ability.AbnormalType, "Power" }), item.Ability.AbnormalType.ToString(), str3, str3);
            }
            if (itemAbility.DefensePower != 0f)
            {
                // The three-argument SetAbilityField overload is used for these stats, so their
                // tooltip is the localized text with no range filled in.
                this.SetAbilityField("AddDefensePower", "DEFENSEPOWER", Util.ConvertNumberForm((float) itemAbility.DefensePower));
            }
            if (itemAbility.CriticalRate != 0)
            {
                // Critical rate is rounded with ReviseFloatError to 2 and suffixed with '%'
                // instead of going through ConvertNumberForm.
                this.SetAbilityField("AddCriticalRate", "CRITICALRATE", Util.AppendString(new object[] { Util.ReviseFloatError((float) itemAbility.CriticalRate, 2), '%' }));
            }
            if (itemAbility.Force != 0)
            {
                this.SetAbilityField("AddForce", "FORCE", Util.ConvertNumberForm((float) itemAbility.Force));
            }
            if (itemAbility.Stability != 0)
            {
                this.SetAbilityField("AddStability", "STABILITY", Util.ConvertNumberForm((float) itemAbility.Stability));
            }
            if (itemAbility.FireResist != 0f)
            {
                this.SetAbilityField("AddFireResist", "FIRERESIST", Util.ConvertNumberForm((float) itemAbility.FireResist));
            }
            if (itemAbility.WindResist != 0f)
            {
                this.SetAbilityField("AddWindResist", "WINDRESIST", Util.ConvertNumberForm((float) itemAbility.WindResist));
            }
            if (itemAbility.ElectronicResist != 0f)
            {
                this.SetAbilityField("AddElectronicResist", "ELECTRONICRESIST", Util.ConvertNumberForm((float) itemAbility.ElectronicResist));
            }
            if (itemAbility.DarknessResist != 0f)
            {
                this.SetAbilityField("AddDarknessResist", "DARKNESSRESIST", Util.ConvertNumberForm((float) itemAbility.DarknessResist));
            }
            // Handing back the Ability here is the last use of it; reading its fields after this
            // line is not supported by the pattern used throughout the class.
            AbilityCalculator.RefundAbilityVariable(itemAbility);
        }

        /// <summary>
        /// Shows an owned item's actual stats. Whether a row appears depends on the inventory
        /// ability; the range tooltip comes from the static template; and a transcendence bonus,
        /// when positive, is shown in parentheses after the value.
        /// </summary>
        private void SetInventoryAbility(SDataItem item, InventoryData inven)
        {
            // Three abilities are read: the owned values, the part contributed by transcendence,
            // and the template values used only for tooltip ranges.
            Ability itemAbility = AbilityCalculator.GetItemAbility(inven, false);
            Ability transcendenceAbility = AbilityCalculator.GetTranscendenceAbility(inven);
            Ability ability3 = AbilityCalculator.GetItemAbility(item);
            // A stat that is zero on the owned item is skipped even if the template or
            // transcendence has a value for it.
            if (itemAbility.AttackPower != 0f)
            {
                string str = Util.AppendString(new object[] { Util.ConvertNumberForm((float) ability3.AttackPower), '~', Util.ConvertNumberForm((float) (ability3.AttackPower + item.Lookup.BonusAttackPower)) });
                // Example: owned attack 130 and transcendence 10 display as "130 (+10)" (each
                // number converted), while the tooltip still shows the template base~base+bonus
                // range.
                if (transcendenceAbility.AttackPower > 0f)
                {
                    this.SetAbilityField("AddAttackPower", "ATTACKPOWER", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.AttackPower), " (+", Util.ConvertNumberForm((float) transcendenceAbility.AttackPower), ')' }), str);
                }
                else
                {
                    this.SetAbilityField("AddAttackPower", "ATTACKPOWER", Util.ConvertNumberForm((float) itemAbility.AttackPower), str);
                }
            }
            if (itemAbility.ElementPower != 0f)
            {
                string str2 = Util.AppendString(new object[] { Util.ConvertNumberForm((float) ability3.ElementPower), '~', Util.ConvertNumberForm((float) (ability3.ElementPower + item.Lookup.BonusElementPower)) });
                if (transcendenceAbility.ElementPower > 0f)
                {
                    this.SetAbilityField(Util.AppendString(new object[] { "Add", item.Ability.ElementType, "Power" }), item.Ability.ElementType.ToString(), Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.ElementPower), " (+", Util.ConvertNumberForm((float) transcendenceAbility.ElementPower), ')' }), str2);
                }
                else
                {
                    this.SetAbilityField(Util.AppendString(new object[] { "Add", item.Ability.ElementType, "Power" }), item.Ability.ElementType.ToString(), Util.ConvertNumberForm((float) itemAbility.ElementPower), str2);
                }
            }
            if (itemAbility.AbnormalPower != 0f)
            {
                string str3 = Util.AppendString(new object[] { Util.ConvertNumberForm((float) ability3.AbnormalPower), '~', Util.ConvertNumberForm((float) (ability3.AbnormalPower + item.Lookup.BonusAbnormalPower)) });
                if (transcendenceAbility.AbnormalPower > 0f)
                {
                    this.SetAbilityField(Util.AppendString(new object[] { "Add", item.Ability.AbnormalType, "Power" }), item.Ability.AbnormalType.ToString(), Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.AbnormalPower), " (+", Util.ConvertNumberForm((float) transcendenceAbility.AbnormalPower), ')' }), str3);
                }
                else
                {
                    this.SetAbilityField(Util.AppendString(new object[] { "Add", item.Ability.AbnormalType, "Power" }), item.Ability.AbnormalType.ToString(), Util.ConvertNumberForm((float) itemAbility.AbnormalPower), str3);
                }
            }
            // Defensive stats take the three-argument overload, so they show the transcendence
            // suffix but no tooltip range.
            if (itemAbility.DefensePower != 0f)
            {
                if (transcendenceAbility.DefensePower > 0f)
                {
                    this.SetAbilityField("AddDefensePower", "DEFENSEPOWER", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.DefensePower), " (+", Util.ConvertNumberForm((float) transcendenceAbility.DefensePower), ')' }));
                }
                else
                {
                    this.SetAbilityField("AddDefensePower", "DEFENSEPOWER", Util.ConvertNumberForm((float) itemAbility.DefensePower));
                }
            }
            if (itemAbility.CriticalRate != 0)
            {
                if (transcendenceAbility.CriticalRate > 0)
                {
                    // Critical rate keeps '%' on both parts, e.g. "5% (+1%)", with both numbers
                    // rounded by ReviseFloatError to 2.
                    this.SetAbilityField("AddCriticalRate", "CRITICALRATE", Util.AppendString(new object[] { Util.ReviseFloatError((float) itemAbility.CriticalRate, 2), "% (+", Util.ReviseFloatError((float) transcendenceAbility.CriticalRate, 2), "%)" }));
                }
                else
                {
                    this.SetAbilityField("AddCriticalRate", "CRITICALRATE", Util.AppendString(new object[] { Util.ReviseFloatError((float) itemAbility.CriticalRate, 2), '%' }));
                }
            }
            if (itemAbility.Force != 0)
            {
                if (transcendenceAbility.Force > 0)
                {
                    this.SetAbilityField("AddForce", "FORCE", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.Force), " (+", Util.ConvertNumberForm((float) transcendenceAbility.Force), ')' }));
                }
                else
                {
                    this.SetAbilityField("AddForce", "FORCE", Util.ConvertNumberForm((float) itemAbility.Force));
                }
            }
            if (itemAbility.Stability != 0)
            {
                if (transcendenceAbility.Stability > 0)
                {
                    this.SetAbilityField("AddStability", "STABILITY", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.Stability), " (+", Util.ConvertNumberForm((float) transcendenceAbility.Stability), ')' }));
                }
                else
                {
                    this.SetAbilityField("AddStability", "STABILITY", Util.ConvertNumberForm((float) itemAbility.Stability));
                }
            }
            if (itemAbility.FireResist != 0f)
            {
                if (transcendenceAbility.FireResist > 0f)
                {
                    this.SetAbilityField("AddFireResist", "FIRERESIST", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.FireResist), " (+", Util.ConvertNumberForm((float) transcendenceAbility.FireResist), ')' }));
                }
                else
                {
                    this.SetAbilityField("AddFireResist", "FIRERESIST", Util.ConvertNumberForm((float) itemAbility.FireResist));
                }
            }
            if (itemAbility.WindResist != 0f)
            {
                if (transcendenceAbility.WindResist > 0f)
                {
                    this.SetAbilityField("AddWindResist", "WINDRESIST", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.WindResist), " (+", Util.ConvertNumberForm((float) transcendenceAbility.WindResist), ')' }));
                }
                else
                {
                    this.SetAbilityField("AddWindResist", "WINDRESIST", Util.ConvertNumberForm((float) itemAbility.WindResist));
                }
            }
            if (itemAbility.ElectronicResist != 0f)
            {
                if (transcendenceAbility.ElectronicResist > 0f)
                {
                    this.SetAbilityField("AddElectronicResist", "ELECTRONICRESIST", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.ElectronicResist), " (+", Util.ConvertNumberForm((float) transcendenceAbility.ElectronicResist), ')' }));
                }
                else
                {
                    this.SetAbilityField("AddElectronicResist", "ELECTRONICRESIST", Util.ConvertNumberForm((float) itemAbility.ElectronicResist));
                }
            }
            if (itemAbility.DarknessResist != 0f)
            {
                if (transcendenceAbility.DarknessResist > 0f)
                {
                    this.SetAbilityField("AddDarknessResist", "DARKNESSRESIST", Util.AppendString(new object[] { Util.ConvertNumberForm((float) itemAbility.DarknessResist), " (+", Util.ConvertNumberForm((float) transcendenceAbility.DarknessResist), ')' }));
                }
                else
                {
                    this.SetAbilityField("AddDarknessResist", "DARKNESSRESIST", Util.ConvertNumberForm((float) itemAbility.DarknessResist));
                }
            }
            // All three abilities are handed back together once every row has been built.
            AbilityCalculator.RefundAbilityVariable(ability3);
            AbilityCalculator.RefundAbilityVariable(itemAbility);
            AbilityCalculator.RefundAbilityVariable(transcendenceAbility);
        }

        /// <summary>
        /// Adds one stat row: the localized entry for field supplies the row caption and a tooltip
        /// template whose {0} is replaced by range; icon is a sprite name, not a widget.
        /// </summary>
        private void SetAbilityField(string icon, string field, string value, string range)
        {
            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find(field);
            // AddPrefab needs ability_prefab to be loaded, which only holds between Init and
            // Clear.
            dfControl control = this.ability.AddPrefab(this.ability_prefab);
            control.IsInteractive = true;
            control.AllowSignalEvents = false;
            // The tooltip template must contain a {0} slot for the range; text without it simply
            // ignores the range.
            control.Tooltip = string.Format(localize.Tooltip, range);
            int count = control.Controls.Count;
            // Children are matched by name; a child named "Ability" or "Value" has to be a dfLabel
            // and "Sprite" a dfSprite, because the as-cast result is used without a check.
            for (int i = 0; i < count; i++)
            {
                dfControl control2 = control.Controls[i];
                string name = control2.name;
                if (name != null)
                {
                    dfLabel label;
                    dfLabel label2;
                    dfSprite sprite;
                    switch (name)
                    {
                        case "Ability":
                            label = control2 as dfLabel;
                            label.Text = localize.Name;
                            break;

                        case "Value":
                            label2 = control2 as dfLabel;
                            label2.Text = value;
                            break;

                        case "Sprite":
                            sprite = control2 as dfSprite;
                            sprite.SpriteName = icon;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same row layout as the overload above, but the localized tooltip is used as-is with no
        /// range formatted into it.
        /// </summary>
        private void SetAbilityField(string icon, string field, string value)
        {
            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find(field);
            dfControl control = this.ability.AddPrefab(this.ability_prefab);
            control.IsInteractive = true;
            control.AllowSignalEvents = false;
            control.Tooltip = localize.Tooltip;
            int count = control.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl control2 = control.Controls[i];
                string name = control2.name;
                if (name != null)
                {
                    dfLabel label;
                    dfLabel label2;
                    dfSprite sprite;
                    switch (name)
                    {
                        case "Ability":
                            label = control2 as dfLabel;
                            label.Text = localize.Name;
                            break;

                        case "Value":
                            label2 = control2 as dfLabel;
                            label2.Text = value;
                            break;

                        case "Sprite":
                            sprite = control2 as dfSprite;
                            sprite.SpriteName = icon;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one skill row. slot is the position in the default skill list (0–2), or -1 for a
        /// rolled bonus skill; is_lock shows the grade requirement instead of the skill effect.
        /// </summary>
        protected virtual void SetSkillPoint(int slot, bool is_lock, SkillType type, int point)
        {
            dfControl control = this.skills.AddPrefab(this.default_prefab);
            control.IsInteractive = true;
            control.AllowSignalEvents = false;
            int count = control.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl control2 = control.Controls[i];
                string name = control2.name;
                if (name != null)
                {
                    dfSprite sprite;
                    SDataSkill skill;
                    dfLabel label;
                    Ability ability2;
                    string str;
                    Ability ability3;
                    switch (name)
                    {
                        case "Icon":
                            sprite = control2 as dfSprite;
                            // With type NONE the icon keeps the prefab's default sprite.
                            if (type != SkillType.NONE)
                            {
                                skill = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
                                sprite.SpriteName = skill.IconName;
                            }
                            break;

                        case "Description":
                            label = control2 as dfLabel;
                            // Locked rows show the skill name in orange and then the requirement
                            // text: slot 1 uses SKILL2NEEDGRADE, and any other locked slot uses
                            // SKILL3NEEDGRADE.
                            if (is_lock)
                            {
                                label.Text = Util.AppendString(new object[] { "[color #FFA500]", Util.LocalizedNameString(type.ToString()), "[/color]\n", (slot == 1) ? Util.LocalizedContentsString("SKILL2NEEDGRADE") : Util.LocalizedContentsString("SKILL3NEEDGRADE") });
                            }
                            else if (slot == -1)
                            {
                                // Bonus-skill branch: the skill value for this point count is
                                // formatted into the localized tooltip text, as in the unlocked
                                // branch.
                                ability2 = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);
                                str = string.Empty;
                                if (type == SkillType.I_METEOR_1)
                                {
                                    str = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(ability2.GetSkillValue(type), 3));
                                }
                                else
                                {
                                    str = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(ability2.GetSkillValue(type), 2));
                                }
                                // The point count is put inside the colored span by replacing its
                                // closing tag; with point 3, "[/color]" becomes " +3[/color]".
                                // This affects each closing tag in the text.
                                label.Text = str.Replace("[/color]", Util.AppendString(new object[] { " +", point, "[/color]" }));
                                AbilityCalculator.RefundAbilityVariable(ability2);
                            }
                            else
                            {
                                // Unlocked default skills show the formatted tooltip without the
                                // point suffix.
                                ability3 = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);
                                if (type == SkillType.I_METEOR_1)
                                {
                                    label.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(ability3.GetSkillValue(type), 3));
                                }
                                else
                                {
                                    label.Text = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(ability3.GetSkillValue(type), 2));
                                }
                                AbilityCalculator.RefundAbilityVariable(ability3);
                            }
                            break;

                        case "Bonus":
                            // The Bonus marker is shown only on rolled skills (slot -1) and is
                            // hidden on default ones.
                            control2.IsVisible = slot == -1;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one shard row. The socket's item is looked up only when socket_index is non-zero,
        /// so a null socket or an index of 0 gives an empty slot; is_lock turns the row into a
        /// locked slot.
        /// </summary>
        protected void SetShardSkillPoint(int slot, SocketData socket, bool is_lock)
        {
            SDataItem item = ((socket != null) && (socket.socket_index != 0)) ? SystemDataMgr.Instance.ItemMgr.Find(socket.socket_index, false) : null;
            // The grade label takes the shard item's grade color, or white when the slot holds no
            // item.
            Color32 white = (item != null) ? ((Color32) Util.GetItemGradeColor(item.Grade)) : ((Color32) Color.white);
            dfControl control = this.skills.AddPrefab(this.shard_prefab);
            if (item != null)
            {
                // Filled sockets get a z-order from the caller's skill-row count plus the socket's
                // socket_arr minus 1; e.g. 3 skill rows and socket_arr 1 give ZOrder 3.
                control.ZOrder = (slot + socket.socket_arr) - 1;
            }
            else
            {
                // Empty or locked slots are moved to the front, i.e. after all rows added so far.
                control.BringToFront();
            }
            control.IsInteractive = true;
            control.AllowSignalEvents = false;
            int count = control.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl control2 = control.Controls[i];
                string name = control2.name;
                if (name != null)
                {
                    dfSprite sprite;
                    dfLabel label;
                    SDataItemLookup.SkillPoint point;
                    Ability ability2;
                    dfLabel label2;
                    switch (name)
                    {
                        case "Icon":
                            sprite = control2 as dfSprite;
                            if (item != null)
                            {
                                sprite.SpriteName = item.IconName;
                            }
                            break;

                        case "Description":
                            label = control2 as dfLabel;
                            // Priority: locked text first, then the shard's first skill point, and
                            // EMPTYSLOT when there is no item or that point's type is NONE.
                            if (is_lock)
                            {
                                label.Text = Util.LocalizedNameString("LOCKSLOT");
                            }
                            else if (item != null)
                            {
                                // Only the first skill point of the shard item is shown, so its
                                // SkillPoints must have at least one entry.
                                point = item.Lookup.SkillPoints[0];
                                if (point.Type != SkillType.NONE)
                                {
                                    ability2 = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(point.Type), point.Value);
                                    if (point.Type == SkillType.I_METEOR_1)
                                    {
                                        label.Text = string.Format(Util.LocalizedTooltipString(point.Type.ToString()), Util.ReviseFloatError(ability2.GetSkillValue(point.Type), 3));
                                    }
                                    else
                                    {
                                        label.Text = string.Format(Util.LocalizedTooltipString(point.Type.ToString()), Util.ReviseFloatError(ability2.GetSkillValue(point.Type), 2));
                                    }
                                    AbilityCalculator.RefundAbilityVariable(ability2);
                                }
                                else
                                {
                                    label.Text = Util.LocalizedNameString("EMPTYSLOT");
                                }
                            }
                            else
                            {
                                label.Text = Util.LocalizedNameString("EMPTYSLOT");
                            }
                            break;

                        case "Lock":
                            // The Lock overlay's visibility follows is_lock exactly.
                            if (is_lock)
                            {
                                control2.IsVisible = true;
                            }
                            else
                            {
                                control2.IsVisible = false;
                            }
                            break;

                        case "Grade":
                            // Without a socketed item the grade label is hidden rather than
                            // cleared.
                            if (item != null)
                            {
                                label2 = control2 as dfLabel;
                                label2.Text = Util.GetItemGradeString(item.Grade, 0);
                                label2.Color = white;
                            }
                            else
                            {
                                control2.IsVisible = false;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the item's three fixed skill slots and adds a row for every slot whose type is not
        /// NONE; SkillPoints must have at least three entries.
        /// </summary>
        protected virtual void SetDefaultItemSkillPoint(SDataItem item)
        {
            for (int i = 0; i < 3; i++)
            {
                SDataItemLookup.SkillPoint point = item.Lookup.SkillPoints[i];
                if (point.Type != SkillType.NONE)
                {
                    if ((item.Category == ItemCategory.ARMOR) || (item.Category == ItemCategory.WEAPON))
                    {
                        int num2;
                        // For armor and weapons, slot 0 is always open and slot 1 opens at grade
                        // 11. Example at grade 15: slots 0 and 1 open, slot 2 locked.
                        if ((i == 0) || ((i == 1) && (item.Grade >= 11)))
                        {
                            num2 = 0;
                        }
                        else if (i != 2)
                        {
                            num2 = 1;
                        }
                        else
                        {
                            // Slot 2 opens at grade 0x15 (21) or higher; below that it is locked.
                            num2 = (item.Grade >= 0x15) ? 0 : 1;
                        }
                        // num2 is 0 for an open slot and 1 for a locked one.
                        bool is_lock = num2 != 0;
                        this.SetSkillPoint(i, is_lock, point.Type, point.Value);
                    }
                    else
                    {
                        // Items other than armor and weapons never show locked skill slots.
                        this.SetSkillPoint(i, false, point.Type, point.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Template form: when the item can roll bonus skills, adds a single row describing the
        /// possible count instead of actual skills.
        /// </summary>
        private void SetRandomSkillPoint(SDataItem item)
        {
            // A MaxSkillCount of zero or less means no bonus skills, so no row is added.
            if (item.MaxSkillCount <= 0)
            {
                return;
            }
            dfControl control = this.skills.AddPrefab(this.default_prefab);
            control.IsInteractive = true;
            control.AllowSignalEvents = false;
            int count = control.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl control2 = control.Controls[i];
                dfLabel label;
                string name = control2.name;
                if (name != null)
                {
                    switch (name)
                    {
                        case "Description":
                            label = control2 as dfLabel;
                            // The BONUSSKILLS tooltip text is expected to take the minimum as {0}
                            // and the maximum as {1}.
                            label.Text = string.Format(Util.LocalizedTooltipString("BONUSSKILLS"), item.MinSkillCount, item.MaxSkillCount);
                            break;

                        case "Upgrade":
                            // The Upgrade child of the skill prefab is hidden because this row is
                            // a description only; the Icon child keeps its default sprite.
                            control2.IsVisible = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Owned form: adds one bonus row (slot -1) for each rolled skill on the inventory entry.
        /// </summary>
        private void SetRandomSkillPoint(InventoryData inven)
        {
            int num = inven.items_skill.Count;
            for (byte i = 0; i < num; i = (byte) (i + 1))
            {
                SkillData data = inven.items_skill[i];
                // The stored skill_index is cast straight to SkillType; entries that map to NONE
                // are skipped.
                SkillType type = (SkillType) data.skill_index;
                if (type != SkillType.NONE)
                {
                    this.SetSkillPoint(-1, false, type, data.skill_point);
                }
            }
        }

        /// <summary>
        /// Template form: when the item has shard slots, adds one summary row instead of one row
        /// per slot.
        /// </summary>
        private void SetShardSkillPoint(SDataItem item)
        {
            if (item.MaxShardSlot > 0)
            {
                dfControl control = this.skills.AddPrefab(this.shard_prefab);
                control.IsInteractive = true;
                control.AllowSignalEvents = false;
                int count = control.Controls.Count;
                for (int i = 0; i < count; i++)
                {
                    dfControl control2 = control.Controls[i];
                    string name = control2.name;
                    if (name != null)
                    {
                        dfLabel label;
                        switch (name)
                        {
                            case "Description":
                                label = control2 as dfLabel;
                                // A fixed slot count shows the SHARDSLOTS name and a COUNT line; a
                                // range uses the SHARDSLOTS tooltip with min and max, e.g. min 1
                                // and max 3 go into {0} and {1}.
                                if (item.MinShardSlot == item.MaxShardSlot)
                                {
                                    label.Text = Util.AppendString(new object[] { Util.LocalizedNameString("SHARDSLOTS"), '\n', string.Format(Util.LocalizedContentsString("COUNT"), item.MinShardSlot) });
                                }
                                else
                                {
                                    label.Text = string.Format(Util.LocalizedTooltipString("SHARDSLOTS"), item.MinShardSlot, item.MaxShardSlot);
                                }
                                break;

                            case "Lock":
                                // Lock and Grade are hidden because this summary row represents no
                                // real socket.
                                control2.IsVisible = false;
                                break;

                            case "Grade":
                                control2.IsVisible = false;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Owned form: one row per socket on the inventory entry, padded with locked rows up to the
        /// item's LimitShardSlot.
        /// </summary>
        private void SetShardSkillPoint(SDataItem item, InventoryData inven)
        {
            // num counts the skill rows that come before the shards and is passed as the base for
            // each socket's z-order.
            int num = 0;
            for (int i = 0; i < 3; i++)
            {
                SDataItemLookup.SkillPoint point = item.Lookup.SkillPoints[i];
                if (point.Type != SkillType.NONE)
                {
                    num++;
                }
            }
            // All rolled skill entries are counted here, including any whose type is NONE and that
            // SetRandomSkillPoint therefore skips.
            num += inven.items_skill.Count;
            // Example: 2 sockets and LimitShardSlot 4 give 4 rows; the first 2 are real sockets
            // and the last 2 are locked.
            int num3 = Mathf.Max(inven.items_socket.Count, item.LimitShardSlot);
            for (int j = 0; j < num3; j++)
            {
                if (j < inven.items_socket.Count)
                {
                    SocketData data = inven.items_socket[j];
                    // The socket list is accessed by index, so existing sockets always come before
                    // the locked padding rows.
                    this.SetShardSkillPoint(num, data, false);
                }
                else
                {
                    // Locked padding rows pass a null socket, so the slot argument is not used for
                    // them and they go to the front of the list.
                    this.SetShardSkillPoint(0, null, true);
                }
            }
        }

        /// <summary>
        /// Static path: builds the stat rows and then the skill list in a fixed order (default
        /// skills, bonus-skill summary, shard-slot summary), which is the order the rows appear in
        /// the skills list.
        /// </summary>
        protected void SetAbilityInfo(SDataItem item)
        {
            this.SetAbility(item);
            this.SetDefaultItemSkillPoint(item);
            this.SetRandomSkillPoint(item);
            this.SetShardSkillPoint(item);
        }

        /// <summary>
        /// Owned path: same order as above, but stats include transcendence and the shard rows show
        /// real sockets.
        /// </summary>
        protected void SetAbilityInfo(SDataItem item, InventoryData inven)
        {
            // Stats come from the inventory entry, with template ranges only in the tooltips.
            this.SetInventoryAbility(item, inven);
            this.SetDefaultItemSkillPoint(item);
            // For items that can roll bonus skills, the rolled skills are shown, or the template
            // range when none have been rolled yet.
            if (item.MaxSkillCount != 0)
            {
                if (inven.items_skill.Count == 0)
                {
                    this.SetRandomSkillPoint(item);
                }
                else
                {
                    this.SetRandomSkillPoint(inven);
                }
            }
            // Shard rows are added last so that the skill count computed in SetShardSkillPoint
            // matches the rows already in the list.
            this.SetShardSkillPoint(item, inven);
        }

        /// <summary>
        /// Same as the owned path except that the stats are the static template values with ranges,
        /// without transcendence.
        /// </summary>
        protected void SetAbilityInfoForCompose(SDataItem item, InventoryData inven)
        {
            // SetAbility reads only the static item, so the inventory entry affects only the skill
            // and shard rows.
            this.SetAbility(item);
            this.SetDefaultItemSkillPoint(item);
            if (item.MaxSkillCount != 0)
            {
                if (inven.items_skill.Count == 0)
                {
                    this.SetRandomSkillPoint(item);
                }
                else
                {
                    this.SetRandomSkillPoint(inven);
                }
            }
            this.SetShardSkillPoint(item, inven);
        }
    }
}
