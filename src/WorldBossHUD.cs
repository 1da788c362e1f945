/*
 * Heads-up display for a world boss fight, built on PlayerHUD. It fills the title and three
 * sub-quest labels from GameMgr.game_data and keeps HP gauges for bosses and comrades in
 * dictionaries keyed by their controller. InitHP creates and registers a gauge, UpdateHP and
 * AbnormalMonsterHPGauge look it up, and RemoveHP removes it. The player's own damage is shown as
 * a floating number. A bone price label on the picker button and a bone counter show and hide with
 * the picker. Pause lists the items dropped so far and Resume clears that list.
 */
using BMNet;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    public class WorldBossHUD : PlayerHUD
    {
        public dfPanel subQuestPanel;
        public dfTweenGroup subQuestTween;
        public dfScrollPanel drop_items;
        public dfLabel timer;
        public dfControl bone;              // 뼈 조각 노출 panel
        public dfLabel bone_count;          // 뼈 조각 개수

        /// <summary>
        /// Keying by controller lets UpdateHP, RemoveHP and AbnormalMonsterHPGauge reach a gauge
        /// from the controller alone. A controller with no entry is silently ignored by those
        /// methods.
        /// </summary>
        private Dictionary<MoveController, MonsterGauge> monster_gauges = new Dictionary<MoveController, MonsterGauge>();
        private Dictionary<MoveController, BossGauge> boss_gauges = new Dictionary<MoveController, BossGauge>();
        private Dictionary<MoveController, ComradeGauge> comrade_gauges = new Dictionary<MoveController, ComradeGauge>();

        /// <summary>
        /// Assigned in SetPickerButton. VisibleBoneIcon and HideBone use it, so SetPickerButton
        /// must have run first.
        /// </summary>
        private dfLabel picker_bone;        // 뼈 조각 표시
        /// <summary>
        /// Assigned in SetPortionLabel. RefreshPotionCount writes to it.
        /// </summary>
        private dfLabel potion_count;

        protected override void Start()
        {
            base.Start();
            // Sub-quest labels are filled after the base Start has run.
            SetSubQuest();
        }

        protected override void SetTitle()
        {
            // Without game data the title is left as it is.
            if (GameMgr.game_data == null) return;

            for (int i = 0, cnt = titlePanel.Controls.Count; i < cnt; i++)
            {
                var child = titlePanel.Controls[i];
                switch (child.name)
                {
                    case "Title":
                        {
                            dfLabel label = child as dfLabel;

                            string text = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
                            // The quest name text acts as a format string. The quest level name,
                            // found from the QUESTLEVEL key joined with gm.QuestLevel, goes into
                            // its placeholder.
                            label.Text = string.Format(text, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel)));

                            break;
                        }
                    case "Goal":
                        {
                            // This HUD always hides the goal line.
                            child.IsVisible = false;
                        }
                        break;
                }
            }
        }

        private void SetSubQuest()
        {
            if (GameMgr.game_data == null) return;

            // Each of the three sub-quest labels is found by name and filled in the same way from
            // its own SubQuest id.
            for (int i = 0, cnt = subQuestPanel.Controls.Count; i < cnt; i++)
            {
                var child = subQuestPanel.Controls[i];
                switch (child.name)
                {
                    case "SubQuest1":
                        {
                            string reward = string.Empty;
                            List<SDataAchievement> achievement = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest1);
                            if (achievement != null && achievement.Count > 0)
                            {
                                // Only the first achievement entry's RewardAmount is used. It
                                // passes through ReviseFloatError with 2 before being formatted
                                // into the sub-quest's contents text.
                                reward = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest1.ToString()), Util.ReviseFloatError(achievement[0].RewardAmount, 2));
                            }
                            else
                            {
                                // When no achievement is found the reward is empty, but the label
                                // still gets an empty coloured "()" after the name.
                                reward = string.Empty;
                            }

                            dfLabel label = child as dfLabel;
                            // The reward is wrapped in colour markup after the sub-quest name,
                            // giving "Name (reward)" with the parentheses and reward tinted.
                            label.Text = Util.AppendString(Util.LocalizedNameString(GameMgr.game_data.SubQuest1.ToString()), " [color #B89867](", reward, ")[/color]");

                            break;
                        }
                    case "SubQuest2":
                        {
                            string reward = string.Empty;
                            List<SDataAchievement> achievement = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest2);
                            if (achievement != null && achievement.Count > 0)
                            {
                                reward = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest2.ToString()), Util.ReviseFloatError(achievement[0].RewardAmount, 2));
                            }
                            else
                            {
                                reward = string.Empty;
                            }

                            dfLabel label = child as dfLabel;
                            label.Text = Util.AppendString(Util.LocalizedNameString(GameMgr.game_data.SubQuest2.ToString()), " [color #B89867](", reward, ")[/color]");

                            break;
                        }
                    case "SubQuest3":
                        {
                            string reward = string.Empty;
                            List<SDataAchievement> achievement = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest3);
                            if (achievement != null && achievement.Count > 0)
                            {
                                reward = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest3.ToString()), Util.ReviseFloatError(achievement[0].RewardAmount, 2));
                            }
                            else
                            {
                                reward = string.Empty;
                            }

                            dfLabel label = child as dfLabel;
                            label.Text = Util.AppendString(Util.LocalizedNameString(GameMgr.game_data.SubQuest3.ToString()), " [color #B89867](", reward, ")[/color]");

                            break;
                        }
                }
            }
        }

        public override IEnumerator PlayTitle()
        {
            // Without game data this waits one frame and ends, so the sub-quest tween never plays.
            if (GameMgr.game_data == null)
            {
                yield return null;
                yield break;
            }

            // The sub-quest tween waits until the whole base title sequence has finished.
            yield return StartCoroutine(base.PlayTitle());

            PlaySubAchivementTween();
        }

        private void PlaySubAchivementTween()
        {
            // Reset before Play makes a second call restart the tween from the beginning.
            subQuestTween.Reset();
            subQuestTween.Play();
        }

        private void VisibleBoneCount()
        {
            bone.IsVisible = true;
            bone_count.Text = Util.ConvertNumberForm(Player.Instance.Bone);
        }

        /// <summary>
        /// Only the number is updated; whether the counter is visible does not change.
        /// </summary>
        public override void RefreshBoneCount()
        {
            bone_count.Text = Util.ConvertNumberForm(Player.Instance.Bone);
        }

        private void HideBoneCount()
        {
            bone.IsVisible = false;
        }

        public override void VisibleBoneIcon(int index)
        {
            picker_bone.IsVisible = true;
            // The label shows the bone icon followed by the BuyPrice of the item with the given
            // index. Showing it also shows the player's bone count.
            picker_bone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), SystemDataMgr.Instance.ItemMgr.Find(index, false).BuyPrice);
            VisibleBoneCount();
        }

        public void HideBone()
        {
            picker_bone.IsVisible = false;
            HideBoneCount();
        }

        public override void HidePicker(Picker picker)
        {
            // Hiding the picker also hides both the bone price label and the bone counter.
            base.HidePicker(picker);
            HideBone();
        }

        public override void InitHP(MoveController controller)
        {
            if(controller is BossController)
            {
                // A boss that already has a gauge is skipped, so repeated calls do not stack
                // gauges.
                if (boss_gauges.ContainsKey(controller)) return;

                GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;
                // The boss gauge is added to bossHPList both as a child and as a toast. RemoveHP
                // later takes it out through RemoveToast on its hp member.
                dfControl instance = bossHPList.panel.AddPrefab(prefab);
                bossHPList.AddToast(instance);

                var gauge = instance.GetComponent<BossGauge>();
                var monster = controller as MonsterController;
                boss_gauges.Add(controller, gauge);
                gauge.InitGauge(monster);
                prefab = null;
            }
            else if(controller is ComradeController)
            {
                ComradeController comrade = controller as ComradeController;
                // Unlike the boss branch, this branch has no ContainsKey check. Dictionary.Add
                // throws on a key already present, so each comrade must be initialised only once
                // between RemoveHP calls.
                if (comrade == null) return;

                GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
                dfControl instance = information.AddPrefab(prefab);
                ComradeGauge gauge = instance.GetComponent<ComradeGauge>();

                // A Comrade_Sn of -1 means no comrade data is looked up, and the gauge shows the
                // bare name with no guild. Otherwise the name gets a level prefix from the
                // comrade's experience, for example "Lv12 Name".
                if (comrade.Comrade_Sn != -1L)
                {
                    var data = gm.GetComradeData(comrade.Comrade_Sn);
                    string name = Util.AppendString("Lv", SystemDataMgr.Instance.PlayerMgr.FindByExp(data.character_exp).Level, ' ', comrade.Comrade_Name);

                    // The guild text is the emblem sprite, a space and the guild name, or empty
                    // when the comrade has no guild.
                    string guild = (string.IsNullOrEmpty(comrade.Guild)) ? string.Empty : Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(comrade.Emblem)), ' ', comrade.Guild);
                    gauge.InitGauge(name, guild, comrade);
                }
                else
                    gauge.InitGauge(comrade.Comrade_Name, string.Empty, comrade);

                comrade_gauges.Add(comrade, gauge);
                prefab = null;
            }
        }

        public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability)
        {
            if(controller is PlayerController)
            {
                // A pending hide is cancelled first, so a new hit inside the one-second window
                // keeps the number on screen for a full second from the latest hit.
                CancelInvoke("HidePlayerDamage");
                damage.IsVisible = true;
                // The damage is floored, so 123.7 shows as "123".
                damage.Text = Mathf.FloorToInt(affect.GetPhysicalDamage()).ToString();

                // Poison colour wins over explosion colour, and both win over the element colour
                // of the affect's creator.
                if (affect is Affect_Poison)
                    Util.SetAbnormalDamageColor(damage, AbnormalType.Poison);
                else if (affect is Affect_Explosion)
                    Util.SetAbnormalDamageColor(damage, AbnormalType.Explosion);
                else
                    Util.SetElementDamageColor(damage, affect.Creator.ElementType);

                Util.SetDamageSize(damage, affect.Creator.ElementType, ability);

                // The 1.3 scale is applied after SetDamageSize, so a critical hit is 1.3 times the
                // element-based size.
                if (affect.IsCritical()) damage.TextScale *= 1.3f;
                tween.Reset();
                tween.Play();
                // Invoke and CancelInvoke find HidePlayerDamage by its name string, so renaming
                // that method stops the number from hiding.
                Invoke("HidePlayerDamage", 1);
            }
            else if(controller is BossController)
            {
                // Hits on a boss or comrade without a registered gauge are dropped.
                BossGauge monster = null;
                if (boss_gauges.TryGetValue(controller, out monster))
                {
                    monster.UpdateGauge(affect, ability);
                }
            }
            else if(controller is ComradeController)
            {
                ComradeController comrade = controller as ComradeController;
                ComradeGauge gauge = null;
                if(comrade_gauges.TryGetValue(comrade, out gauge))
                {
                    gauge.UpdateGauge(affect, ability);
                }
            }
        }

        public override void RemoveHP(MoveController controller)
        {
            if (controller is BossController)
            {
                BossGauge monster = null;
                if (boss_gauges.TryGetValue(controller, out monster))
                {
                    // The boss gauge is taken out of the toast list and forgotten, so a later
                    // InitHP for the same boss creates a new one.
                    bossHPList.RemoveToast(monster.hp);
                    boss_gauges.Remove(controller);
                }
            }
            else if (controller is ComradeController)
            {
                ComradeController comrade = controller as ComradeController;
                ComradeGauge gauge = null;
                if(comrade_gauges.TryGetValue(comrade, out gauge))
                {
                    // The comrade gauge is only deactivated, not removed from its parent, before
                    // its entry is dropped.
                    gauge.gameObject.SetActive(false);
                    comrade_gauges.Remove(comrade);
                }

            }
        }

        private void HidePlayerDamage()
        {
            damage.IsVisible = false;
        }

        public override void RefreshPotionCount()
        {
            // Shows gm.Recovery. The label must already have been supplied through
            // SetPortionLabel.
            potion_count.Text = gm.Recovery.ToString();
        }

        public override void SetPickerButton(dfButton btn)
        {
            // The first dfLabel under the picker button becomes the bone price label. It is hidden
            // until VisibleBoneIcon shows it.
            picker_bone = btn.GetComponentInChildren<dfLabel>();
            picker_bone.IsVisible = false;
            base.SetPickerButton(btn);
        }

        public override void SetPortionLabel(dfLabel label)
        {
            potion_count = label;
            // The count is shown as soon as the label is supplied.
            RefreshPotionCount();
        }

        public void SetRemainTime(double time)
        {
            // In the last minute the timer blinks. It is hidden when time % 2 is above 1, so at
            // 45.5 (remainder 1.5) it is hidden and at 44.5 (remainder 0.5) it is shown.
            if (time < 60)
            {
                if ((time % 2) > 1)
                    timer.IsVisible = false;
                else
                    timer.IsVisible = true;

                // Red rises as time runs out. At 59.9, floor 59 gives 135 + 2 = 137; at 0.5, floor
                // 0 gives 135 + 120 = 255. For times from 0 up to 60 the value stays within
                // 135..255.
                float value = 135 + ((60 - Mathf.FloorToInt((float)time)) * 2);
                timer.Color = new Color32((byte)value, 0, 0, 255);
                timer.BottomColor = new Color32((byte)value, 95, 95, 255);
            }
            else
            {
                // From 60 seconds up the colours return to white over grey. The text below is
                // updated in every case.
                timer.Color = Color.white;
                timer.BottomColor = new Color32(95, 95, 95, 255);
            }

            timer.Text = Util.ConvertSimpleTimeString(time);
        }

        protected override void Pause()
        {
            // The list is rebuilt from scratch on every pause, with one RewardItem row per
            // recorded drop.
            Util.AllRemoveChildControl(drop_items);
            GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;

            for (int i = 0, cnt = gm.Recorder.DropItems.Count; i < cnt; i++)
            {
                ItemData data = gm.Recorder.DropItems[i];
                dfControl instance = drop_items.AddPrefab(prefab);
                SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
                Color32 color = Util.GetItemGradeColor(item_data.Grade);

                for (int j = 0, cnt2 = instance.Controls.Count; j < cnt2; j++)
                {
                    var child = instance.Controls[j];
                    switch (child.name)
                    {
                        case "Name":
                            dfLabel label = child as dfLabel;
                            label.Text = Util.LocalizedNameString(item_data.Localize);
                            label.Color = color;
                            break;
                        case "Count":
                            // A count is shown only for items that can stack above 1. Single items
                            // hide the field.
                            if (item_data.MaxCount > 1)
                            {
                                dfLabel count = child as dfLabel;
                                count.Text = string.Format(Util.LocalizedContentsString("COUNT"), data.item_count);
                            }
                            else
                            {
                                child.IsVisible = false;
                            }
                            break;
                        case "Icon":
                            dfSprite icon = child as dfSprite;
                            icon.SpriteName = item_data.IconName;
                            break;
                        case "IconBack":
                            dfSprite icon_back = child as dfSprite;
                            icon_back.SpriteName = Util.GetItemRarityFrame(item_data.Rarity);
                            break;
                        case "Grade":
                            dfLabel grade = child as dfLabel;
                            grade.Text = Util.GetItemGradeString(item_data.Grade);
                            grade.Color = color;
                            break;
                        case "Step":
                            // The step label appears only for equipment and runes.
                            if (item_data.Category == ItemCategory.EQUIPMENT || item_data.Category == ItemCategory.RUNE)
                            {
                                child.IsVisible = true;
                                dfLabel step = child as dfLabel;
                                step.Text = Util.GetItemGradeStep(item_data.Step);
                            }
                            else
                            {
                                child.IsVisible = false;
                            }
                            break;
                    }
                }
            }
            prefab = null;

            // The drop list is filled before the base pause runs.
            base.Pause();
        }

        protected override void Resume()
        {
            // The list is cleared when resuming so stale rows don't stay until the next pause.
            if (drop_items != null)
            {
                Util.AllRemoveChildControl(drop_items);
            }

            base.Resume();
        }

        public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
        {
            // Type checks run in this order and the first match wins. Bosses and comrades use
            // their own dictionaries. Any other ActorController is also looked up in
            // comrade_gauges. A MonsterController is recoloured only while its HP is alive.
            if (controller is BossController)
            {
                BossGauge gauge = null;
                if(boss_gauges.TryGetValue(controller, out gauge))
                {
                    gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
                }
            }
            else if (controller is ComradeController)
            {
                ComradeController comrade = controller as ComradeController;
                ComradeGauge gauge = null;
                if (comrade_gauges.TryGetValue(comrade, out gauge))
                {
                    gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
                }
            }
            else if (controller is ActorController)
            {
                ActorController actor = controller as ActorController;
                ComradeGauge gauge = null;
                if (comrade_gauges.TryGetValue(actor, out gauge))
                {
                    gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
                }
            }
            else if (controller is MonsterController && controller.HP.IsAlive)
            {
                MonsterGauge gauge = null;
                if (monster_gauges.TryGetValue(controller, out gauge))
                {
                    gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
                }
            }
        }
    }
}
