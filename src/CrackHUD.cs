/*
 * Shows the HUD for a timed stage: a localized title, three sub-quests with their rewards, a
 * countdown timer, bone and potion counts, the picker's bone price, health displays and a list of
 * dropped items while the game is paused. The sub-quest labels are filled in Start, and their
 * tween plays only after the base title coroutine finishes. Bosses and comrades get gauges in
 * InitHP. Monster gauges are created or pooled on first damage in UpdateHP, and RemoveHP hides
 * them and returns them to the pool. UpdateHP, RemoveHP and AbnormalMonsterHPGauge test boss, then
 * comrade, then monster. Pause rebuilds the drop list from gm.Recorder and Resume clears it.
 */
using BMNet;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
    public class CrackHUD : PlayerHUD
    {
        /// <summary>
        /// Holds the labels named SubQuest1 to SubQuest3 that SetSubQuest fills.
        /// </summary>
        public dfPanel subQuestPanel;
        /// <summary>
        /// Played by PlaySubAchivementTween once the title coroutine finishes.
        /// </summary>
        public dfTweenGroup subQuestTween;
        /// <summary>
        /// Filled with one RewardItem row per dropped item on Pause and emptied on Resume.
        /// </summary>
        public dfScrollPanel drop_items;
        public dfLabel timer;
        public dfLabel scene_name;
        public dfControl bone;
        public dfLabel bone_count;

        //픽커
        private dfLabel picker_bone;
        private dfLabel potion_count;
        /// <summary>
        /// Pool of hidden MonsterGauge instances that RemoveHP returns and UpdateHP reuses before
        /// loading a new prefab.
        /// </summary>
        Queue<MonsterGauge> gauge_queue = new Queue<MonsterGauge>();
        /// <summary>
        /// Maps each damaged live monster to its gauge from first damage until RemoveHP.
        /// </summary>
        Dictionary<MoveController, MonsterGauge> monster_gauges = new Dictionary<MoveController, MonsterGauge>();
        /// <summary>
        /// One gauge per boss; InitHP checks ContainsKey before it adds, so a boss is never added
        /// twice.
        /// </summary>
        Dictionary<MoveController, BossGauge> boss_gauges = new Dictionary<MoveController, BossGauge>();
        /// <summary>
        /// Comrade gauges are not pooled. InitHP loads a new ComradeHP prefab for each call, and
        /// RemoveHP only deactivates the gauge and drops the entry.
        /// </summary>
        Dictionary<MoveController, ComradeGauge> comrade_gauges = new Dictionary<MoveController, ComradeGauge>();

        /// <summary>
        /// The base start-up runs first, then the sub-quest labels are filled.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            SetSubQuest();
        }

        //초기화
        protected override void SetTitle()
        {
            if (GameMgr.game_data != null)
            {
                int count = titlePanel.Controls.Count;

                for (int i = 0; i < count; i++)
                {
                    dfControl con = titlePanel.Controls[i];

                    switch (con.name)
                    {
                        case "Title":
                            dfLabel title = con as dfLabel;
                            string title_loc = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
                            title.Text = string.Format(title_loc, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel)));
                            break;
                        case "Goal":
                            con.IsVisible = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// For each sub-quest label the code looks up the achievement list for its id. If the list
        /// has entries, the first RewardAmount (passed through ReviseFloatError with 2) fills the
        /// localized contents format string. The label shows the localized sub-quest name followed
        /// by the reward in coloured parentheses. Without game_data nothing is filled.
        /// </summary>
        void SetSubQuest()
        {
            if (GameMgr.game_data != null)
            {
                int count = subQuestPanel.Controls.Count;

                for (int i = 0; i < count; i++)
                {
                    dfControl con = subQuestPanel.Controls[i];

                    switch (con.name)
                    {
                        case "SubQuest1":
                            string reward1 = string.Empty;
                            List<SDataAchievement> ap1 = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest1);
                            // With no achievement found, reward1 stays empty and the label still
                            // shows the name followed by empty coloured parentheses.
                            if (ap1 != null && ap1.Count > 0)
                            {
                                reward1 = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest1.ToString()), Util.ReviseFloatError(ap1[0].RewardAmount, 2));
                            }
                            else
                            {
                                reward1 = string.Empty;
                            }
                            dfLabel sq1 = con as dfLabel;
                            // The markup tints only the parenthesised reward with #B89867; the
                            // sub-quest name keeps the label's own colour.
                            sq1.Text = Util.AppendString(Util.LocalizedNameString(GameMgr.game_data.SubQuest1.ToString()), " [color #B89867](", reward1, ")[/color]");
                            break;
                        case "SubQuest2":
                            string reward2 = string.Empty;
                            List<SDataAchievement> ap2 = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest2);
                            if (ap2 != null && ap2.Count > 0)
                            {
                                reward2 = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest2.ToString()), Util.ReviseFloatError(ap2[0].RewardAmount, 2));
                            }
                            else
                            {
                                reward2 = string.Empty;
                            }
                            dfLabel sq2 = con as dfLabel;
                            sq2.Text = Util.AppendString(Util.LocalizedNameString(GameMgr.game_data.SubQuest2.ToString()), " [color #B89867](", reward2, ")[/color]");
                            break;
                        case "SubQuest3":
                            string reward3 = string.Empty;
                            List<SDataAchievement> ap3 = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest3);
                            if (ap3 != null && ap3.Count > 0)
                            {
                                reward3 = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest3.ToString()), Util.ReviseFloatError(ap3[0].RewardAmount, 2));
                            }
                            else
                            {
                                reward3 = string.Empty;
                            }
                            dfLabel sq3 = con as dfLabel;
                            sq3.Text = Util.AppendString(Util.LocalizedNameString(GameMgr.game_data.SubQuest3.ToString()), " [color #B89867](", reward3, ")[/color]");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the base title coroutine to end before the sub-quest panel animates, so the
        /// two never play at once.
        /// </summary>
        public override IEnumerator PlayTitle()
        {
            yield return StartCoroutine( base.PlayTitle());
            PlaySubAchivementTween();
        }

        private void PlaySubAchivementTween()
        {
            // Reset first so the tween plays again from its start whenever the title is replayed.
            this.subQuestTween.Reset();
            this.subQuestTween.Play();
        }

        /// <summary>
        /// Shows the bone panel and refreshes its total from Player.Instance.Bone.
        /// </summary>
        private void VisibleBoneCount()
        {
            this.bone.IsVisible = true;
            bone_count.Text = Util.ConvertNumberForm(Player.Instance.Bone);
        }

        public override void RefreshBoneCount()
        {
            bone_count.Text = Util.ConvertNumberForm(Player.Instance.Bone);
        }

        private void HideBoneCount()
        {
            this.bone.IsVisible = false;
        }

        /// <summary>
        /// Shows the bone sprite and the item's BuyPrice on the picker, then the player's bone
        /// total. Before SetPickerButton has run the whole call does nothing, including the total.
        /// </summary>
        public override void VisibleBoneIcon(int index)
        {
            if(picker_bone != null)
            {
                picker_bone.IsVisible = true;
                picker_bone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), SystemDataMgr.Instance.ItemMgr.Find(index).BuyPrice);
                VisibleBoneCount();
            }
        }

        /// <summary>
        /// The bone total is hidden even when no picker label has been assigned yet.
        /// </summary>
        public void HideBone()
        {
            if(picker_bone != null)
            {
                picker_bone.IsVisible = false;
            }

            HideBoneCount();
        }

        /// <summary>
        /// Runs the base hide first, then hides the bone price and the total.
        /// </summary>
        public override void HidePicker(Picker picker)
        {
            base.HidePicker(picker);
            HideBone();
        }

        /// <summary>
        /// A boss gets one gauge in the boss toast list. A comrade gets a new gauge in information,
        /// labelled by team and serial number. Other controllers are ignored.
        /// </summary>
        public override void InitHP(MoveController controller)
        {
            if(controller as BossController)
            {
                if (!boss_gauges.ContainsKey(controller))
                {
                    GameObject obj = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;
                    dfControl new_ctrl = bossHPList.panel.AddPrefab(obj);
                    bossHPList.AddToast(new_ctrl);
                    BossGauge boss = new_ctrl.GetComponent<BossGauge>();
                    // BossController is assignable to MonsterController, so a boss also passes
                    // every MonsterController test; this is why the boss branches come first.
                    MonsterController bcon = controller as BossController;
                    boss_gauges.Add(controller, boss);
                    boss.InitGauge(bcon);

                    obj = null;
                }
            }
            else if(controller as ComradeController)
            {
                ComradeController com_con = controller as ComradeController;
                if (com_con != null)
                {
                    GameObject obj = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
                    dfControl new_ctrl = information.AddPrefab(obj);
                    ComradeGauge com = new_ctrl.GetComponent<ComradeGauge>();
                    // A Comrade_Sn of -1 skips the comrade data lookup and shows only the plain
                    // name, with no guild.
                    if(com_con.Comrade_Sn != -1)
                    {
                        OtherCharacterData comrade_data = gm.GetComradeData(com_con.Comrade_Sn);
                        // Only Red-team comrades get a level prefix: "Lv", the level that
                        // PlayerMgr finds for the comrade's experience, a space, then the name.
                        if (com_con.TeamType == TeamType.Red)
                        {
                            string name = Util.AppendString("Lv", SystemDataMgr.Instance.PlayerMgr.FindByExp(comrade_data.character_exp).Level, ' ', com_con.Comrade_Name);
                            // The guild text is the emblem sprite markup, a space and the guild
                            // name, or empty when Guild is null or empty.
                            string comrade_guild = !string.IsNullOrEmpty(com_con.Guild) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(com_con.Emblem)), ' ', com_con.Guild) : string.Empty;
                            com.InitGauge(name, comrade_guild, com_con);
                        }
                        else
                        {
                            string comrade_guild = !string.IsNullOrEmpty(com_con.Guild) ? Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(com_con.Emblem)), ' ', com_con.Guild) : string.Empty;
                            com.InitGauge(com_con.Comrade_Name, comrade_guild, com_con);
                        }
                    }
                    else
                    {
                        com.InitGauge(com_con.Comrade_Name, string.Empty, com_con);
                    }

                    // Dictionary.Add throws on a duplicate key, so InitHP must be called only once
                    // for each comrade until RemoveHP drops it.
                    comrade_gauges.Add(com_con, com);

                    obj = null;
                }
            }
        }

        /// <summary>
        /// Does nothing while hud is inactive. Comrades are assigned to MonsterController, so the
        /// comrade branch must come before the monster branch or comrades would get pooled monster
        /// gauges. A comrade with no InitHP entry gets no update.
        /// </summary>
        public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability)
        {
            if (hud.activeSelf)
            {
                if (controller as PlayerController)
                {
                    // Cancelling first keeps the number visible for one second after the latest
                    // hit.
                    CancelInvoke("HidePlayerDamage");
                    damage.IsVisible = true;
                    // Floors the physical damage, so 8.9 is shown as "8".
                    damage.Text = Mathf.FloorToInt(affect.GetPhysicalDamage()).ToString();
                    if (affect is Affect_Poison)
                    {
                        Util.SetAbnormalDamageColor(damage, AbnormalType.Poison);
                    }
                    else if (affect is Affect_Explosion)
                    {
                        Util.SetAbnormalDamageColor(damage, AbnormalType.Explosion);
                    }
                    else
                    {
                        Util.SetElementDamageColor(damage, affect.Creator.ElementType);
                    }

                    Util.SetDamageSize(damage, affect.Creator.ElementType, ability);

                    if (affect.IsCritical())
                    {
                        // Applied after SetDamageSize, so a critical hit is 30% larger than its
                        // element and ability size.
                        damage.TextScale *= 1.3f;
                    }

                    // Reset then Play restarts the pop-up animation on every player hit.
                    tween.Reset();

                    tween.Play();
                    Invoke("HidePlayerDamage", 1.0f);
                }
                else if (controller as BossController)
                {
                    BossGauge gauge = null;
                    if (boss_gauges.TryGetValue(controller, out gauge))
                    {
                        gauge.UpdateGauge(affect, ability);
                    }
                }
                else if(controller as ComradeController)
                {
                    MonsterController comrade = controller as MonsterController;
                    ComradeGauge gauge = null;
                    if (comrade_gauges.TryGetValue(comrade, out gauge))
                    {
                        gauge.UpdateGauge(affect, ability);
                    }
                }
                else if (controller as MonsterController)
                {
                    // A dead monster gets no gauge, so a killing blow on an untracked monster
                    // creates nothing.
                    if (controller.HP.IsAlive)
                    {
                        MonsterGauge gauge = null;
                        // On the first hit the code reuses a pooled gauge, reactivating it, or
                        // adds a new MonsterHP prefab. InitGauge rebinds it either way.
                        if (!monster_gauges.TryGetValue(controller, out gauge))
                        {
                            if (gauge_queue.Count > 0)
                            {
                                gauge = gauge_queue.Dequeue();
                                gauge.gameObject.SetActive(true);
                            }
                            else
                            {
                                GameObject obj = ResourcesMgr.LoadResource("UI/HUD/MonsterHP") as GameObject;
                                dfControl new_ctrl = information.AddPrefab(obj);
                                gauge = new_ctrl.GetComponent<MonsterGauge>();
                                obj = null;
                            }

                            gauge.InitGauge(controller as MonsterController);
                            monster_gauges.Add(controller, gauge);
                        }

                        gauge.UpdateGauge(affect, ability);
                    }
                }
            }
        }

        /// <summary>
        /// Each branch returns early. Without the returns, a boss or comrade would also reach the
        /// MonsterController branch below.
        /// </summary>
        public override void RemoveHP(MoveController controller)
        {
            if (controller as BossController)
            {
                BossGauge gauge = null;
                if (boss_gauges.TryGetValue(controller, out gauge))
                {
                    bossHPList.RemoveToast(gauge.hp);
                    boss_gauges.Remove(controller);
                }
                return;
            }
            else if(controller as ComradeController)
            {
                MonsterController comrade = controller as MonsterController;
                ComradeGauge gauge = null;
                if (comrade_gauges.TryGetValue(comrade, out gauge))
                {
                    // The comrade gauge is only deactivated, not pooled or destroyed; a later
                    // InitHP adds a new one.
                    gauge.gameObject.SetActive(false);
                    comrade_gauges.Remove(comrade);
                }
                return;
            }

            MonsterController monster = controller as MonsterController;
            if (monster != null)
            {
                MonsterGauge gauge = null;
                if (monster_gauges.TryGetValue(controller, out gauge))
                {
                    
                    
                    // The monster's gauge goes back to the pool hidden, ready for the next
                    // monster's first hit.
                    gauge_queue.Enqueue(gauge);
                    gauge.gameObject.SetActive(false);

                    monster_gauges.Remove(controller);
                }
            }
        }

        /// <summary>
        /// Called by the Invoke in UpdateHP one second after the last player hit.
        /// </summary>
        void HidePlayerDamage()
        {
            damage.IsVisible = false;
        }

        public override void RefreshPotionCount()
        {
            // potion_count is only assigned in SetPortionLabel, which must run first.
            potion_count.Text = gm.Recovery.ToString();
        }

        /// <summary>
        /// Uses the first dfLabel child of the button as the bone-price label, hidden until
        /// VisibleBoneIcon.
        /// </summary>
        public override void SetPickerButton(dfButton btn)
        {
            picker_bone = btn.GetComponentInChildren<dfLabel>();
            picker_bone.IsVisible = false;
            base.SetPickerButton(btn);
        }

        /// <summary>
        /// Fills the new label with gm.Recovery at once.
        /// </summary>
        public override void SetPortionLabel(dfLabel label)
        {
            potion_count = label;
            RefreshPotionCount();
        }

        /// <summary>
        /// Below 60 seconds the timer blinks and reddens. At 60 or more it is white with a grey
        /// bottom.
        /// </summary>
        public void SetRemainTime(double time)
        {
            if(time < 60)
            {
                // Blinks once per second: at 30.4 the remainder is 0.4 and the timer is shown, at
                // 31.4 it is 1.4 and the timer is hidden.
                if (time % 2 > 1.0d) timer.IsVisible = false;
                else timer.IsVisible = true;

                // At 30.4 seconds, floor 30 gives a decrease of 60 and red 195. The red goes from
                // 137 at 59.x up to 255 at 0.x.
                float decrease = (60 - Mathf.FloorToInt((float)time)) * 2.0f;
                float r_c = 135 + decrease;

                timer.Color = new Color32((byte)r_c, 0, 0, 255);
                timer.BottomColor = new Color32((byte)r_c, 95, 95, 255);
            }
            else
            {
                timer.Color = Color.white;
                timer.BottomColor = new Color32(95, 95, 95, 255);
            }

            timer.Text = Util.ConvertSimpleTimeString(time);
        }

        /// <summary>
        /// Empties drop_items first so rows do not pile up across pauses. It then adds one
        /// RewardItem row for each recorded drop, fills the row's children by name from the item's
        /// data, and calls the base pause.
        /// </summary>
        protected override void Pause()
        {
            Util.AllRemoveChildControl(this.drop_items);

            GameObject obj = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;

            int count1 = gm.Recorder.DropItems.Count;
            for(int i=0; i<count1; i++)
            {
                ItemData data = gm.Recorder.DropItems[i];
                dfControl item_control = drop_items.AddPrefab(obj);
                SDataItem bd = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
                // Computed once per item and shared by the Name and Grade labels.
                Color32 grade_color = Util.GetItemGradeColor(bd.Grade);
                int count2 = item_control.Controls.Count;
                for(int k=0; k<count2; k++)
                {
                    dfControl item_attritube = item_control.Controls[k];
                    switch (item_attritube.name)
                    {
                        case "Name":
                            dfLabel name = item_attritube as dfLabel;
                            name.Text = Util.LocalizedNameString(bd.Localize);
                            name.Color = grade_color;
                            break;
                        case "Count":
                            // A count is shown only for stackable items; an item whose MaxCount is
                            // 1 hides the Count label.
                            if(bd.MaxCount > 1)
                            {
                                dfLabel count = item_attritube as dfLabel;
                                count.Text = string.Format(Util.LocalizedContentsString("COUNT"), data.item_count);
                            }
                            else
                            {
                                item_attritube.IsVisible = false;
                            }
                            break;
                        case "Icon":
                            dfSprite sprite = item_attritube as dfSprite;
                            sprite.SpriteName = bd.IconName;
                            break;
                        case "IconBack":
                            dfSprite back = item_attritube as dfSprite;
                            back.SpriteName = Util.GetItemRarityFrame(bd.Rarity);
                            break;
                        case "Grade":
                            dfLabel grade = item_attritube as dfLabel;
                            grade.Text = Util.GetItemGradeString(bd.Grade);
                            grade.Color = grade_color;
                            break;
                        case "Step":
                            // The Step label is shown only for weapons and armour and is hidden
                            // for every other category.
                            if (bd.Category == ItemCategory.Weapons || bd.Category == ItemCategory.Armor)
                            {
                                item_attritube.IsVisible = true;
                                dfLabel step = item_attritube as dfLabel;
                                step.Text = Util.GetItemGradeStep(bd.Step);
                            }
                            else
                            {
                                item_attritube.IsVisible = false;
                            }
                            break;
                    }
                }
            }

            obj = null;

            base.Pause();
        }

        /// <summary>
        /// Clears the drop rows built in Pause before resuming; a null drop_items skips the clear.
        /// </summary>
        protected override void Resume()
        {
            if(this.drop_items != null)
            {
                Util.AllRemoveChildControl(this.drop_items);
            }

            base.Resume();
        }

        /// <summary>
        /// Only boss gauges change colour for an abnormal state; comrade and monster gauges keep
        /// theirs.
        /// </summary>
        public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
        {
            if (controller as BossController)
            {
                BossGauge gauge = null;
                if (boss_gauges.TryGetValue(controller, out gauge))
                {
                    gauge.SetGaugeColor(Util.GetAbnormalHPColor(abnormal));
                }
            }
        }
    }

    
}
