/*
 * Shows an upgraded item's reward: the item header, its fixed skill points, its random skill
 * points compared with the previous inventory data, and its shard sockets. Init fills the header
 * through SetControl. It then appends rows to one scroll panel in a set order (fixed skill points,
 * random skill points, shard slots) and finally calls StartReward, which plays the header
 * animation and particle. The two prefabs loaded in Init are shared by every row builder, so rows
 * can only be built between Init and Clear. Close hands control back through the stored callback,
 * empties the rows and hides the panel.
 */
using System;
using UnityEngine;
using BMNet;
using SendBird;

namespace Ire
{
    public class UpgradePassiveRewardConfirm : MonoBehaviour
    {
        /// <summary>
        /// Root panel; SetControl makes it visible and Close hides it again.
        /// </summary>
        public dfPanel      panel;
        /// <summary>
        /// Header label that Init sets to the given title.
        /// </summary>
        public dfLabel      title;
        /// <summary>
        /// Header whose child controls SetControl matches by name. Its first child also anchors the
        /// particle in StartReward, so it needs at least one child.
        /// </summary>
        public dfPanel      item;
        /// <summary>
        /// Scroll panel that receives every skill and shard row; Clear removes them all.
        /// </summary>
        public dfScrollPanel skill;

        // 이벤트 받는 곳
        Action              receiver = null;

        // 프리팹
        protected GameObject default_prefab;
        /// <summary>
        /// Row template for shard slots. Like default_prefab, it is loaded in Init and set to null
        /// in Clear, so rows must be built after Init and before Clear.
        /// </summary>
        protected GameObject shard_prefab;

        /// <summary>
        /// Does nothing at all when the reward count is zero or negative: no prefabs load, no
        /// escape handler is set, and the panel stays as it was. Otherwise the escape hook is taken
        /// first so the back action closes this dialog, and the prefabs are loaded before any row
        /// builder runs.
        /// </summary>
        public void Init(string title, InventoryData previous, InventoryData reward, Action receiver)
        {
            if (0 < reward.get_item_count)
            {
                CampMgr.Instance.Escape = Close;

                this.title.Text = title;
                default_prefab = ResourcesMgr.LoadResource("UI/Camp/RewardSkillPoint") as GameObject;
                shard_prefab = ResourcesMgr.LoadResource("UI/Camp/RewardShardSkillPoint") as GameObject;

                this.receiver = receiver;

                // This item data drives the header, the fixed skill points and the shard slot
                // limit, so every call below depends on it.
                SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index, false);

                // Rows are appended in call order, so the scroll panel lists fixed skill points,
                // then random ones, then shard slots.
                SetControl(reward, item_data);
                SetDefaultItemSkillPoint(item_data);
                SetRandomSkillPoint(previous, reward);
                SetShardSkillPoint(reward, item_data);
                StartReward();
            }
        }

        /// <summary>
        /// Fills the header by matching each child control's name; children with other names are
        /// left untouched. Each cast expects the child's type to fit its name.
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
                        // The count only appears for stackable items. With MaxCount 1 it is
                        // hidden; otherwise a count of 5 reads x5.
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
                        // The grade text also carries the reward's transcendence level, narrowed
                        // to a byte.
                        grade_label.Text = Util.GetItemGradeString((byte)data.Grade, (byte)reward.transcendence_level);
                        grade_label.Color = item_grade_color;
                        break;
                    case "Step":
                        // Step is shown only for weapons and armor and hidden for every other
                        // category.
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
        /// Adds one row for a fixed skill point: the skill icon, plus either a lock notice or the
        /// skill tooltip with the point bonus appended. The ability is computed from the skill data
        /// at the given point count and handed back to AbilityCalculator once the row is filled.
        /// </summary>
        void SetSkillPoint(int slot, bool is_lock, SkillType type, int point)
        {
            dfControl control = skill.AddPrefab(default_prefab);

            // dfScrollpanel의 Input을 막는 방법으로 뒤에 버튼들을 우회해서 접근 가능
            control.AllowSignalEvents = false;

            Ability skill_ability = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);
            
            int c = control.Controls.Count;
            for (int i = 0; i < c; ++i)
            {
                dfControl child_item = control.Controls[i];
                switch (child_item.name)
                {
                    case "Icon":
                        dfSprite icon = child_item as dfSprite;
                        // With SkillType.None the icon keeps the prefab's sprite.
                        if (SkillType.None != type)
                        {
                            SDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
                            icon.SpriteName = data.IconName;
                        }
                        break;
                    case "Description":
                        dfLabel label0 = child_item as dfLabel;
                        // A locked row names the skill inside an orange color tag and adds the
                        // requirement text. Slot 1 gets the second-slot text and any other slot
                        // the third-slot text, which fits SetDefaultItemSkillPoint never locking
                        // slot 0.
                        if (is_lock)
                            label0.Text = Util.AppendString("[color #FFA500]", Util.LocalizedNameString(type.ToString()), "[/color]\n", 1 == slot ? Util.LocalizedContentsString("SKILL2NEEDGRADE") : Util.LocalizedContentsString("SKILL3NEEDGRADE"));
                        else
                        {
                            string excution = string.Empty;
                            // HealthAutoRevive passes precision 3 to ReviseFloatError; every other
                            // skill passes 2.
                            if (SkillType.HealthAutoRevive == type)
                                excution = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skill_ability.GetSkillValue(type), 3));
                            else
                                excution = string.Format(Util.LocalizedTooltipString(type.ToString()), Util.ReviseFloatError(skill_ability.GetSkillValue(type), 2));
                            // Every closing color tag gets the point bonus put before it, so with
                            // point 4 the colored span ends in " +4".
                            label0.Text = excution.Replace("[/color]", Util.AppendString(" +", point, "[/color]"));
                        }
                        break;
                    case "Bonus":
                        // Fixed skill rows hide the bonus marker that random skill rows show.
                        child_item.IsVisible = false;
                        break;
                }
            }

            // Returned only after every child is filled, because the description reads it.
            AbilityCalculator.RefundAbilityVariable(skill_ability);
        }

        /// <summary>
        /// Adds one row for a random skill point and shows how its value changed from the previous
        /// point count. Two abilities are computed, one per point count, and both are handed back
        /// at the end.
        /// </summary>
        void SetRandomSkillPoint(SkillType type, int point, int prev)
        {
            dfControl control = skill.AddPrefab(default_prefab);

            // dfScrollpanel의 Input을 막는 방법으로 뒤에 버튼들을 우회해서 접근 가능
            control.AllowSignalEvents = false;

            Ability skill_ability = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), point);

            // 이전 것과 비교할 스킬의 능력치
            Ability prev_skill_ability = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type), prev);

            int c = control.Controls.Count;
            for (int i = 0; i < c; ++i)
            {
                dfControl child_item = control.Controls[i];
                switch (child_item.name)
                {
                    case "Icon":
                        dfSprite icon = child_item as dfSprite;
                        if (SkillType.None != type)
                        {
                            SDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
                            icon.SpriteName = data.IconName;
                        }
                        break;
                    case "Description":
                        dfLabel label0 = child_item as dfLabel;
                        // The bonus is spliced into the tooltip before formatting. The format
                        // placeholder then receives either the plain value or the value with its
                        // increase.
                        string excution = Util.LocalizedTooltipString(type.ToString()).Replace("[/color]", Util.AppendString(" +", point, "[/color]"));
                        // A null previous ability counts as no change. Example: 1.5 now and 1.2
                        // before gives a diff of about 0.3, so INCREASESTATUS is filled with the
                        // value, the diff and ')'. Equal values give 0, and only the value is
                        // shown.
                        float diff = (prev_skill_ability != null) ? skill_ability.GetSkillValue(type) - prev_skill_ability.GetSkillValue(type) : 0;
                        if (0 != diff)
                        {
                            if (SkillType.HealthAutoRevive == type)
                                label0.Text = string.Format(excution, string.Format(Util.LocalizedContentsString("INCREASESTATUS"), Util.ReviseFloatError(skill_ability.GetSkillValue(type), 3), Util.ReviseFloatError(diff, 3), ')'));
                            else
                                label0.Text = string.Format(excution, string.Format(Util.LocalizedContentsString("INCREASESTATUS"), Util.ReviseFloatError(skill_ability.GetSkillValue(type), 2), Util.ReviseFloatError(diff, 2), ')'));
                        }
                        else
                        {
                            if (SkillType.HealthAutoRevive == type)
                                label0.Text = string.Format(excution, Util.ReviseFloatError(skill_ability.GetSkillValue(type), 3));
                            else
                                label0.Text = string.Format(excution, Util.ReviseFloatError(skill_ability.GetSkillValue(type), 2));
                        }

                        break;
                    case "Bonus":
                        // Random skill rows always show the bonus marker.
                        child_item.IsVisible = true;
                        break;
                }
            }

            AbilityCalculator.RefundAbilityVariable(skill_ability);
            AbilityCalculator.RefundAbilityVariable(prev_skill_ability);
        }

        /// <summary>
        /// Adds one shard slot row. A locked slot shows the lock text and lock sprite. An open slot
        /// shows the socketed shard's first skill point, or the empty-slot text when there is no
        /// shard or that skill point's type is None. A null shard leaves the prefab icon and hides
        /// the grade.
        /// </summary>
        void SetShardSkillPoint(byte slot, SDataItem shard, bool is_lock)
        {
            dfControl control = skill.AddPrefab(shard_prefab);

            // dfScrollpanel의 Input을 막는 방법으로 뒤에 버튼들을 우회해서 접근 가능
            control.AllowSignalEvents = false;

            SDataItemLookup.SkillPoint skill_point = null;

            Color32 item_grade_color;
            if (null != shard)
            {
                // Only the first skill point of a shard is shown.
                skill_point = shard.Lookup.SkillPoints[0];
                item_grade_color = Util.GetItemGradeColor(shard.Grade);
            }
            else
                item_grade_color = Color.white;

            int c = control.Controls.Count;
            for (int i = 0; i < c; ++i)
            {
                dfControl child_item = control.Controls[i];
                switch (child_item.name)
                {
                    case "Icon":
                        dfSprite icon = child_item as dfSprite;
                        if (null != shard)
                            icon.SpriteName = shard.IconName;
                        break;
                    case "Description":
                        dfLabel label0 = child_item as dfLabel;
                        if (is_lock)
                            label0.Text = Util.LocalizedNameString("LOCKSLOT");
                        else
                        {
                            if (null != shard)
                            {
                                if (SkillType.None != skill_point.Type)
                                {
                                    // The ability is computed and returned inside this branch,
                                    // because only this text needs it.
                                    Ability skill_ability = AbilityCalculator.GetSkillAbility(SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(skill_point.Type), skill_point.Value);
                                    if (SkillType.HealthAutoRevive == skill_point.Type)
                                        label0.Text = string.Format(Util.LocalizedTooltipString(skill_point.Type.ToString()), Util.ReviseFloatError(skill_ability.GetSkillValue(skill_point.Type), 3));
                                    else
                                        label0.Text = string.Format(Util.LocalizedTooltipString(skill_point.Type.ToString()), Util.ReviseFloatError(skill_ability.GetSkillValue(skill_point.Type), 2));
                                    AbilityCalculator.RefundAbilityVariable(skill_ability);
                                }
                                else
                                    label0.Text = Util.LocalizedNameString("EMPTYSLOT");
                            }
                            else
                                label0.Text = Util.LocalizedNameString("EMPTYSLOT");
                        }
                        break;
                    case "Lock":
                        if (is_lock)
                            child_item.IsVisible = true;
                        else
                            child_item.IsVisible = false;
                        break;
                    case "Grade":
                        if (null != shard)
                        {
                            dfLabel grade_label = child_item as dfLabel;
                            // Shards show their grade without transcendence, hence level 0.
                            grade_label.Text = Util.GetItemGradeString((byte)shard.Grade, 0);
                            grade_label.Color = item_grade_color;
                        }
                        else
                            child_item.IsVisible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads exactly three fixed skill point entries, so the item data must hold at least
        /// three; entries of type None get no row.
        /// </summary>
        void SetDefaultItemSkillPoint(SDataItem item_data)
        {
            for (byte i = 0; i < 3; ++i)
            {
                SDataItemLookup.SkillPoint skill_point = item_data.Lookup.SkillPoints[i];
                if (SkillType.None != skill_point.Type)
                {
                    if (ItemCategory.Weapon == item_data.Category || ItemCategory.Armor == item_data.Category)
                    {
                        // For weapons and armor, slot 0 is always open, slot 1 opens at grade 11
                        // and slot 2 at grade 21. Example: grade 15 leaves slots 0 and 1 open and
                        // locks slot 2. Other categories never lock.
                        bool is_lock = !(0 == i || (1 == i && 11 <= item_data.Grade) || (2 == i && 21 <= item_data.Grade));
                        SetSkillPoint(i, is_lock, skill_point.Type, skill_point.Value);
                    }
                    else
                        SetSkillPoint(i, false, skill_point.Type, skill_point.Value);
                }
            }
        }

        /// <summary>
        /// Pairs each random skill of the new item with the entry at the same index in the previous
        /// data, so previous must hold at least as many entries. Whether a row appears depends only
        /// on the new skill's type.
        /// </summary>
        void SetRandomSkillPoint(InventoryData previous, InventoryData inven)
        {
            int c = inven.items_skill.Count;
            for (byte i = 0; i < c; ++i)
            {
                SkillData prev_item_skill = previous.items_skill[i];
                SkillData item_skill = inven.items_skill[i];
                SkillType skill_type = (SkillType)item_skill.skill_index;
                if (SkillType.None != skill_type)
                    SetRandomSkillPoint(skill_type, item_skill.skill_point, prev_item_skill.skill_point);
            }
        }

        void SetShardSkillPoint(InventoryData inven, SDataItem item_data)
        {
            // One row per slot, up to the larger of socket count and shard slot limit. Example: 2
            // sockets and a limit of 4 give 4 rows, and the 2 past the socket list are locked. 3
            // sockets and a limit of 2 give 3 open rows.
            int c = Mathf.Max(inven.items_socket.Count, item_data.LimitShardSlot);
            for (int i = 0; i < c; ++i)
            {
                if (inven.items_socket.Count > i)
                {
                    SocketData socket_data = inven.items_socket[i];
                    // A socket index of 0 marks an empty socket, which is shown open without a
                    // shard.
                    if (0 != socket_data.socket_index)
                    {
                        SDataItem shard = SystemDataMgr.Instance.ItemMgr.Find(socket_data.socket_index, false);
                        SetShardSkillPoint(0, shard, false);
                    }
                    else
                        SetShardSkillPoint(0, null, false);
                }
                else
                    SetShardSkillPoint(0, null, true);
            }
        }
        /// <summary>
        /// Sends Play to the item panel's GameObject, then plays a particle at the first header
        /// child's transform.
        /// </summary>
        void StartReward()
        {
            item.SendMessage("Play");

            Util.PlayParticle("Particle/UI/UI_Reinforce_01", item.Controls[0].CachedTransform);
        }

        /// <summary>
        /// Releases the escape hook first, then runs the callback while the rows still exist, then
        /// clears the rows and hides the panel.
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
        /// Removes every row and drops both prefabs. It neither hides the panel nor releases the
        /// escape hook; only Close does that.
        /// </summary>
        public void Clear()
        {
            Util.AllRemoveChildControl(skill);

            default_prefab = null;
            shard_prefab = null;
        }
    }
}
