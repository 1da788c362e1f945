/*
 * Shows an upgraded item's header and one row per stat, comparing the item's abilities before and
 * after along with any transcendence bonus. Init takes the escape hook and loads the row prefab.
 * It then fills the header through SetControl, builds the stat rows through SetAbility (which
 * hands each row to SetAbilityField) and plays the reward effect. The prefab loaded in Init is the
 * state the row builders share, so rows can only be added between Init and Clear. Close runs the
 * stored callback, removes the rows and hides the panel.
 */
using System;
using UnityEngine;
using BMNet;
using SendBird;

namespace Ire
{
    public class UpgradeRewardConfirm : MonoBehaviour
    {
        /// <summary>
        /// Root panel; SetControl makes it visible and Close hides it.
        /// </summary>
        public dfPanel      panel;
        public dfLabel      title;
        /// <summary>
        /// Header matched by child name in SetControl. Its first child anchors the particle in
        /// StartReward, so it needs at least one child.
        /// </summary>
        public dfPanel      item;
        /// <summary>
        /// Scroll panel holding every stat row; SetAbilityField always appends here.
        /// </summary>
        public dfScrollPanel ability;

        // 이벤트 받는 곳
        Action              receiver    = null;

        // 프리팹
        protected GameObject ability_prefab;

        /// <summary>
        /// Does nothing when the reward count is not above zero. Otherwise the escape hook goes to
        /// Close and the row prefab is loaded before SetAbility. The header, stat rows and effect
        /// then follow in that order.
        /// </summary>
        public void Init(string title, InventoryData previous, InventoryData reward, Action receiver)
        {
            if (0 < reward.get_item_count)
            {
                CampMgr.Instance.Escape = Close;

                this.title.Text = title;
                ability_prefab = ResourcesMgr.LoadResource("UI/Camp/RewardAbility") as GameObject;

                this.receiver = receiver;

                // This item data supplies the header's name, icon, grade and category.
                SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index, false);

                SetControl(reward, item_data);
                // previous is the before state and reward the after state of the stat comparison.
                SetAbility(ability, previous, reward);
                StartReward();
            }
        }

        /// <summary>
        /// Fills the header by child name: name and grade in the grade color, icon and rarity
        /// frame, plus a count for stackable items only (3 reads x3) and a step for weapons and
        /// armor only.
        /// </summary>
        void SetControl(InventoryData reward, SDataItem data)
        {
            panel.IsVisible = true;

            Color32 item_grade_color = Util.GetItemGradeColor(data.Grade);

            int c = item.Controls.Count;
            for (int i = 0; i < c; ++i)
            {
                dfControl control = item.Controls[i];
                switch (control.name)
                {
                    case "Name":
                        dfLabel name_label = control as dfLabel;
                        name_label.Text = Util.LocalizedNameString(data.Localize);
                        name_label.Color = item_grade_color;
                        break;
                    case "Count":
                        if (1 < data.MaxCount)
                        {
                            dfLabel count_label = control as dfLabel;
                            count_label.IsVisible = true;
                            count_label.Text = Util.AppendString('x', reward.get_item_count);
                        }
                        else
                            control.IsVisible = false;
                        break;
                    case "Icon":
                        dfSprite icon_sprite = control as dfSprite;
                        icon_sprite.SpriteName = data.IconName;
                        break;
                    case "IconBack":
                        dfSprite frame_sprite = control as dfSprite;
                        frame_sprite.SpriteName = Util.GetItemRarityFrame(data.Rarity);
                        break;
                    case "Grade":
                        dfLabel grade_label = control as dfLabel;
                        // The grade string includes the reward's transcendence level, narrowed to
                        // a byte.
                        grade_label.Text = Util.GetItemGradeString((byte)data.Grade, (byte)reward.transcendence_level);
                        grade_label.Color = item_grade_color;
                        break;
                    case "Step":
                        if (ItemCategory.Weapon == data.Category || ItemCategory.Armor == data.Category)
                        {
                            control.IsVisible = true;

                            dfLabel step_label = control as dfLabel;
                            step_label.Text = Util.GetItemGradeStep(data.Step);
                        }
                        else
                            control.IsVisible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Appends one stat row. field is a localization key for the stat name, value is shown as
        /// given, and icon names the sprite. Children with other names keep the prefab's content.
        /// </summary>
        void SetAbilityField(string icon, string field, string value)
        {
            dfControl control = ability.AddPrefab(ability_prefab);

            // dfScrollpanel의 Input을 막는 방법으로 뒤에 버튼들을 우회해서 접근 가능
            control.AllowSignalEvents = false;

            int c = control.Controls.Count;
            for (int i = 0; i < c; ++i)
            {
                dfControl child_item = control.Controls[i];
                switch (child_item.name)
                {
                    case "Ability":
                        dfLabel ability_label = child_item as dfLabel;
                        ability_label.Text = Util.LocalizedNameString(field);
                        break;
                    case "Value":
                        dfLabel value_label = child_item as dfLabel;
                        value_label.Text = value;
                        break;
                    case "Sprite":
                        dfSprite sprite = child_item as dfSprite;
                        sprite.SpriteName = icon;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds stat rows in a fixed order: attack, element, abnormal, defense, critical rate,
        /// force, stability, then the four resists. Any stat whose after value is zero is skipped.
        /// Each row fills INCREASESTATUS with the new value and the change from before, and an
        /// unchanged stat still gets a row showing a change of 0.
        /// </summary>
        void SetAbility(dfScrollPanel panel, InventoryData before, InventoryData after)
        {
            // All three abilities are computed up front and handed back to AbilityCalculator only
            // after the last row.
            Ability before_ability = AbilityCalculator.GetItemAbility(before, false);
            Ability after_ability = AbilityCalculator.GetItemAbility(after, false);
            Ability transcendence_ability = AbilityCalculator.GetTranscendenceAbility(after);
            // The item data supplies the element and abnormal types that name those two rows.
            SDataItem inventory_item = SystemDataMgr.Instance.ItemMgr.Find(after.item_index, false);
            // Format text with two placeholders: the current value and the change.
            string excution = Util.LocalizedContentsString("INCREASESTATUS");

            {
                // 공격력
                if (0 != after_ability.AttackPower)
                {
                    // The transcendence part is added only when it is strictly positive. Example:
                    // attack 100 before, 120 after and 10 from transcendence give "120 (+10)" and
                    // a change of 20, each passed through ConvertNumberForm.
                    if (0 < transcendence_ability.AttackPower)
                        SetAbilityField("Icon_Stat_AttackPower", "ATTACKPOWER", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.AttackPower), " (+", Util.ConvertNumberForm(transcendence_ability.AttackPower), ')'), Util.ConvertNumberForm(after_ability.AttackPower - before_ability.AttackPower)));
                    else
                        SetAbilityField("Icon_Stat_AttackPower", "ATTACKPOWER", string.Format(excution, Util.ConvertNumberForm(after_ability.AttackPower), Util.ConvertNumberForm(after_ability.AttackPower - before_ability.AttackPower)));
                }

                // 속성공격력
                if (0 != after_ability.ElementPower)
                {
                    // Icon and label come from the element type. The sprite is Icon_Stat_ plus the
                    // type plus Power, and the type's name is the localization key.
                    if (0 < transcendence_ability.ElementPower)
                        SetAbilityField(Util.AppendString("Icon_Stat_", inventory_item.Ability.ElementType, "Power"), inventory_item.Ability.ElementType.ToString(), string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.ElementPower), " (+", Util.ConvertNumberForm(transcendence_ability.ElementPower), ')'), Util.ConvertNumberForm(after_ability.ElementPower - before_ability.ElementPower)));
                    else
                        SetAbilityField(Util.AppendString("Icon_Stat_", inventory_item.Ability.ElementType, "Power"), inventory_item.Ability.ElementType.ToString(), string.Format(excution, Util.ConvertNumberForm(after_ability.ElementPower), Util.ConvertNumberForm(after_ability.ElementPower - before_ability.ElementPower)));
                }

                // 상태이상 공격력
                if (0 != after_ability.AbnormalPower)
                {
                    // Built the same way from the abnormal type.
                    if (0 < transcendence_ability.AbnormalPower)
                        SetAbilityField(Util.AppendString("Icon_Stat_", inventory_item.Ability.AbnormalType, "Power"), inventory_item.Ability.AbnormalType.ToString(), string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.AbnormalPower), " (+", Util.ConvertNumberForm(transcendence_ability.AbnormalPower), ')'), Util.ConvertNumberForm(after_ability.AbnormalPower - before_ability.AbnormalPower)));
                    else
                        SetAbilityField(Util.AppendString("Icon_Stat_", inventory_item.Ability.AbnormalType, "Power"), inventory_item.Ability.AbnormalType.ToString(), string.Format(excution, Util.ConvertNumberForm(after_ability.AbnormalPower), Util.ConvertNumberForm(after_ability.AbnormalPower - before_ability.AbnormalPower)));
                }

                // 방어력
                if (0 != after_ability.DefensePower)
                {
                    if (0 < transcendence_ability.DefensePower)
                        SetAbilityField("Icon_Stat_DefensePower", "DEFENSEPOWER", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.DefensePower), " (+", Util.ConvertNumberForm(transcendence_ability.DefensePower), ')'), Util.ConvertNumberForm(after_ability.DefensePower - before_ability.DefensePower)));
                    else
                        SetAbilityField("Icon_Stat_DefensePower", "DEFENSEPOWER", string.Format(excution, Util.ConvertNumberForm(after_ability.DefensePower), Util.ConvertNumberForm(after_ability.DefensePower - before_ability.DefensePower)));
                }

                // 치명확률
                if (0 != after_ability.CriticalRate)
                {
                    // Critical rate uses ReviseFloatError with precision 2 instead of
                    // ConvertNumberForm. It adds a percent sign to the value, to the bonus and to
                    // the change.
                    if (0 < transcendence_ability.CriticalRate)
                        SetAbilityField("Icon_Stat_CriticalRate", "CRITICALRATE", string.Format(excution, Util.AppendString(Util.ReviseFloatError(after_ability.CriticalRate, 2), "% (+", Util.ReviseFloatError(transcendence_ability.CriticalRate, 2), "%)"), Util.AppendString(Util.ReviseFloatError(after_ability.CriticalRate - before_ability.CriticalRate, 2), '%')));
                    else
                        SetAbilityField("Icon_Stat_CriticalRate", "CRITICALRATE", string.Format(excution, Util.AppendString(Util.ReviseFloatError(after_ability.CriticalRate, 2), '%'), Util.AppendString(Util.ReviseFloatError(after_ability.CriticalRate - before_ability.CriticalRate, 2), '%')));
                }

                // 무력
                if (0 != after_ability.Force)
                {
                    // Force and stability use sprite names without the Icon_Stat_ prefix.
                    if (0 < transcendence_ability.Force)
                        SetAbilityField("AddForce", "FORCE", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.Force), " (+", Util.ConvertNumberForm(transcendence_ability.Force), ')'), Util.ConvertNumberForm(after_ability.Force - before_ability.Force)));
                    else
                        SetAbilityField("AddForce", "FORCE", string.Format(excution, Util.ConvertNumberForm(after_ability.Force), Util.ConvertNumberForm(after_ability.Force - before_ability.Force)));
                }

                // 안정성
                if (0 != after_ability.Stability)
                {
                    if (0 < transcendence_ability.Stability)
                        SetAbilityField("AddStability", "STABILITY", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.Stability), " (+", Util.ConvertNumberForm(transcendence_ability.Stability), ')'), Util.ConvertNumberForm(after_ability.Stability - before_ability.Stability)));
                    else
                        SetAbilityField("AddStability", "STABILITY", string.Format(excution, Util.ConvertNumberForm(after_ability.Stability), Util.ConvertNumberForm(after_ability.Stability - before_ability.Stability)));
                }

                // 화염저항
                if (0 != after_ability.FireResist)
                {
                    if (0 < transcendence_ability.FireResist)
                        SetAbilityField("Icon_Stat_FireResist", "FIRERESIST", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.FireResist), " (+", Util.ConvertNumberForm(transcendence_ability.FireResist), ')'), Util.ConvertNumberForm(after_ability.FireResist - before_ability.FireResist)));
                    else
                        SetAbilityField("Icon_Stat_FireResist", "FIRERESIST", string.Format(excution, Util.ConvertNumberForm(after_ability.FireResist), Util.ConvertNumberForm(after_ability.FireResist - before_ability.FireResist)));
                }

                // 냉기저항
                if (0 != after_ability.WindResist)
                {
                    if (0 < transcendence_ability.WindResist)
                        SetAbilityField("Icon_Stat_WindResist", "WINDRESIST", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.WindResist), " (+", Util.ConvertNumberForm(transcendence_ability.WindResist), ')'), Util.ConvertNumberForm(after_ability.WindResist - before_ability.WindResist)));
                    else
                        SetAbilityField("Icon_Stat_WindResist", "WINDRESIST", string.Format(excution, Util.ConvertNumberForm(after_ability.WindResist), Util.ConvertNumberForm(after_ability.WindResist - before_ability.WindResist)));
                }

                // 정전기 저항
                if (0 != after_ability.ElectronicResist)
                {
                    if (0 < transcendence_ability.ElectronicResist)
                        SetAbilityField("Icon_Stat_ElectronicResist", "ELECTRONICRESIST", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.ElectronicResist), " (+", Util.ConvertNumberForm(transcendence_ability.ElectronicResist), ')'), Util.ConvertNumberForm(after_ability.ElectronicResist - before_ability.ElectronicResist)));
                    else
                        SetAbilityField("Icon_Stat_ElectronicResist", "ELECTRONICRESIST", string.Format(excution, Util.ConvertNumberForm(after_ability.ElectronicResist), Util.ConvertNumberForm(after_ability.ElectronicResist - before_ability.ElectronicResist)));
                }

                // 암흑저항
                if (0 != after_ability.DarknessResist)
                {
                    if (0 < transcendence_ability.DarknessResist)
                        SetAbilityField("Icon_Stat_DarknessResist", "DARKNESSRESIST", string.Format(excution, Util.AppendString(Util.ConvertNumberForm(after_ability.DarknessResist), " (+", Util.ConvertNumberForm(transcendence_ability.DarknessResist), ')'), Util.ConvertNumberForm(after_ability.DarknessResist - before_ability.DarknessResist)));
                    else
                        SetAbilityField("Icon_Stat_DarknessResist", "DARKNESSRESIST", string.Format(excution, Util.ConvertNumberForm(after_ability.DarknessResist), Util.ConvertNumberForm(after_ability.DarknessResist - before_ability.DarknessResist)));
                }
            }

            // Returned only after every row is built, since all rows read them.
            AbilityCalculator.RefundAbilityVariable(before_ability);
            AbilityCalculator.RefundAbilityVariable(after_ability);
            AbilityCalculator.RefundAbilityVariable(transcendence_ability);
        }

        /// <summary>
        /// Sends Play to the item panel's GameObject and plays the particle at the first header
        /// child.
        /// </summary>
        void StartReward()
        {
            item.SendMessage("Play");

            Util.PlayParticle("Particle/UI/UI_Reinforce_01", item.Controls[0].CachedTransform);
        }

        /// <summary>
        /// Releases the escape hook first, then runs the callback while the rows still exist, then
        /// removes the rows and hides the panel.
        /// </summary>
        public void Close()
        {
            CampMgr.Instance.Escape = null;

            if (null != receiver)
                receiver();

            Clear();

            panel.IsVisible = false;
        }

        /// <summary>
        /// Removes the stat rows and drops the prefab, so Init must run again before more rows can
        /// be added. It does not hide the panel or release the escape hook.
        /// </summary>
        public void Clear()
        {
            Util.AllRemoveChildControl(ability);

            ability_prefab = null;
        }
    }
}
