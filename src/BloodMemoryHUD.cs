/*
 * Shows the HUD for a timed run: a localized title, a top-three ranking list, the player's own
 * record, a countdown timer, bone and potion counts, the picker's bone price and health displays.
 * Damage to the player appears as a floating number. Boss gauges are created once in InitHP and
 * kept per controller. Monster gauges are created or taken from a pool the first time a live
 * monster is damaged in UpdateHP, and RemoveHP hides them and returns them to that pool.
 * SetPickerButton and SetPortionLabel are the only places that assign picker_bone and
 * potion_count, so they must run before the methods that write to those labels.
 */
using BMNet;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
    public class BloodMemoryHUD : PlayerHUD
    {
        /// <summary>
        /// Receives one RankerList row per ranker from SetBMRankers; nothing in this class removes
        /// rows.
        /// </summary>
        public dfScrollPanel ranks;
        public dfLabel timer;
        public dfLabel myRecord;
        public dfControl bone;
        public dfLabel bone_count;

        //픽커
        private dfLabel picker_bone;
        private dfLabel potion_count;
        /// <summary>
        /// Pool of hidden MonsterGauge instances that RemoveHP returns; UpdateHP takes from it
        /// before it loads a new prefab.
        /// </summary>
        Queue<MonsterGauge> gauge_queue = new Queue<MonsterGauge>();
        /// <summary>
        /// Maps each monster to the gauge that shows its HP. An entry exists from the monster's
        /// first damage while alive until RemoveHP.
        /// </summary>
        Dictionary<MoveController, MonsterGauge> monster_gauges = new Dictionary<MoveController, MonsterGauge>();
        /// <summary>
        /// One gauge per boss, added by InitHP and removed by RemoveHP; the ContainsKey check in
        /// InitHP keeps keys unique.
        /// </summary>
        Dictionary<MoveController, BossGauge> boss_gauges = new Dictionary<MoveController, BossGauge>();

        /// <summary>
        /// Orders ranks by ascending clear_time, so the faster run comes first.
        /// </summary>
        int SortByTime(BloodMemoryRankData rank1, BloodMemoryRankData rank2)
        {
            return rank1.clear_time.CompareTo(rank2.clear_time);
        }

        /// <summary>
        /// Places entries with rank_no 0 after all ranked ones and orders the rest ascending; for
        /// example, ranks 3, 0, 1 sort to 1, 3, 0.
        /// </summary>
        int SortByRank(BloodMemoryRankData rank1, BloodMemoryRankData rank2)
        {
            if (rank1.rank_no == 0 || rank2.rank_no == 0)
            {
                if (rank1.rank_no == 0) return 1;
                else if (rank2.rank_no == 0) return -1;
            }
            else
            {
                return rank1.rank_no.CompareTo(rank2.rank_no);
            }

            return 0;
        }


        /// <summary>
        /// The Title label uses the localized string for game_data.Index as a format string and
        /// fills its placeholder with the localized quest-level name. The Goal label is hidden.
        /// Nothing happens when game_data is null.
        /// </summary>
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
                            // The lookup key joins "QUESTLEVEL" and gm.QuestLevel, so each quest
                            // level has its own localized entry.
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
        /// Shows the bone panel and refreshes it from Player.Instance.Bone, so the total is current
        /// whenever it appears.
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
        /// Writes the bone sprite markup followed by the BuyPrice of item index on the picker
        /// label, then shows the player's current bone total beside it. picker_bone must already be
        /// set by SetPickerButton.
        /// </summary>
        public override void VisibleBoneIcon(int index)
        {
            picker_bone.IsVisible = true;
            picker_bone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), SystemDataMgr.Instance.ItemMgr.Find(index).BuyPrice);
            VisibleBoneCount();
        }

        public void HideBone()
        {
            picker_bone.IsVisible = false;
            HideBoneCount();
        }

        /// <summary>
        /// Runs the base hide first, then hides both the bone price and the bone total.
        /// </summary>
        public override void HidePicker(Picker picker)
        {
            base.HidePicker(picker);
            HideBone();
        }

        public override void RefreshPotionCount()
        {
            potion_count.Text = gm.Recovery.ToString();
        }

        /// <summary>
        /// Takes the first dfLabel child of the button as the bone-price label and keeps it hidden
        /// until VisibleBoneIcon. It then hands the button to the base class.
        /// </summary>
        public override void SetPickerButton(dfButton btn)
        {
            picker_bone = btn.GetComponentInChildren<dfLabel>();
            picker_bone.IsVisible = false;
            base.SetPickerButton(btn);
        }

        /// <summary>
        /// Stores the label and fills it with gm.Recovery right away, so it is never shown blank.
        /// </summary>
        public override void SetPortionLabel(dfLabel label)
        {
            potion_count = label;
            RefreshPotionCount();
        }

        /// <summary>
        /// Sorts the caller's list in place with SortByRank. It adds a row for each of the first
        /// three entries at most and fills each row's children by name. A null list adds nothing.
        /// </summary>
        public void SetBMRankers(List<BloodMemoryRankData> rankers)
        {
            if (rankers != null)
            {
                rankers.Sort(SortByRank);

                GameObject obj = ResourcesMgr.LoadResource("UI/HUD/RankerList") as GameObject;

                // Caps the rows at three: five rankers give 3 rows, two give 2.
                int repeat = rankers.Count <= 3 ? rankers.Count : 3;
                for (int i = 0; i < repeat; i++)
                {
                    BloodMemoryRankData data = rankers[i];
                    dfControl ctrl = ranks.AddPrefab(obj);
                    int count = ctrl.Controls.Count;
                    for (int k = 0; k < count; k++)
                    {
                        dfControl rank_ctrl = ctrl.Controls[k];
                        switch (rank_ctrl.name)
                        {
                            case "Rank":
                                dfLabel rank = rank_ctrl as dfLabel;
                                // Every row gets the same background sprite, whatever its rank.
                                rank.BackgroundSprite = "Icon_BloodPact_FirstGroup";
                                rank.Text = data.rank_no.ToString();
                                break;
                            case "ClearTime":
                                dfLabel time = rank_ctrl as dfLabel;
                                time.Text = Util.ConvertSimpleTimeString(data.clear_time);
                                break;
                            case "Name":
                                dfLabel name = rank_ctrl as dfLabel;
                                name.Text = data.character_name;
                                break;
                        }
                    }
                }
                
                obj = null;
            }
        }

        /// <summary>
        /// Only bosses get a gauge here, and only once per controller. The prefab goes into the
        /// boss panel and is registered as a toast before it is initialized. Other controllers are
        /// ignored; monsters get gauges in UpdateHP.
        /// </summary>
        public override void InitHP(MoveController controller)
        {
            // Using the cast as a bool relies on Unity's Object truth test, which is false for
            // null or destroyed objects.
            if (controller as BossController && !boss_gauges.ContainsKey(controller))
            {
                GameObject obj = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;
                dfControl new_ctrl = bossHPList.panel.AddPrefab(obj);
                bossHPList.AddToast(new_ctrl);
                BossGauge boss = new_ctrl.GetComponent<BossGauge>();
                // BossController is assigned to a MonsterController variable, so bosses are also
                // MonsterControllers. This is why every type test checks for a boss before it
                // checks for a monster.
                MonsterController bcon = controller as BossController;
                boss_gauges.Add(controller, boss);
                boss.InitGauge(bcon);

                obj = null;
            }
        }

        /// <summary>
        /// Does nothing while hud is inactive. Branches are tested in the order player, boss,
        /// monster, so a boss never falls into the monster branch.
        /// </summary>
        public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability)
        {
            if (hud.activeSelf)
            {
                if (controller as PlayerController)
                {
                    // Cancels the pending hide so the number stays on screen for one second after
                    // the latest hit, not the first.
                    CancelInvoke("HidePlayerDamage");
                    damage.IsVisible = true;
                    // Floors the physical damage, so 12.7 is shown as "12".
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
                        // The 1.3 factor is applied after SetDamageSize, so a critical hit is 30%
                        // larger than the size chosen for its element and ability.
                        damage.TextScale *= 1.3f;
                    }

                    // Stop, Reset and Play restart the pop-up animation from its beginning on
                    // every hit.
                    tween.Stop();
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
                else if(controller as MonsterController)
                {
                    // A dead monster gets no gauge, so a killing blow on an untracked monster
                    // creates nothing.
                    if (controller.HP.IsAlive)
                    {
                        MonsterGauge gauge = null;
                        // On a monster's first hit the code reuses a pooled gauge or adds a new
                        // MonsterHP prefab to information, then binds it to the monster.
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
        /// A boss loses its toast and its map entry, then the method returns so it cannot reach the
        /// monster branch. A monster's gauge is hidden and pooled. Unknown controllers are ignored.
        /// </summary>
        public override void RemoveHP(MoveController controller)
        {
            if(controller as BossController)
            {
                BossGauge gauge = null;
                if (boss_gauges.TryGetValue(controller, out gauge))
                {
                    bossHPList.RemoveToast(gauge.hp);
                    boss_gauges.Remove(controller);
                }
                return;
            }

            MonsterController monster = controller as MonsterController;
            if (monster != null)
            {
                MonsterGauge gauge = null;
                if (monster_gauges.TryGetValue(controller, out gauge))
                {


                    // The gauge keeps its GameObject and is only deactivated; UpdateHP reactivates
                    // it and calls InitGauge again when it reuses it.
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

        /// <summary>
        /// Skills add nothing to this HUD.
        /// </summary>
        public override void AddSkill(SkillType type, byte grade)
        {
        }

        public void SetMyRecord(double time)
        {
            myRecord.Text = Util.ConvertSimpleTimeString(time);
        }

        /// <summary>
        /// Below 60 seconds the timer blinks and turns redder as time runs out. At 60 or more it is
        /// white with a grey bottom.
        /// </summary>
        public void SetRemainTime(double time)
        {
            if (time < 60)
            {
                // Hidden when the fractional part of time over 2 exceeds 1: 45.5 gives 1.5 and the
                // timer is hidden, 44.5 gives 0.5 and it is shown.
                if (time % 2 > 1.0d) timer.IsVisible = false;
                else timer.IsVisible = true;

                // At 45.5 seconds, floor 45 gives a decrease of 30 and red 165. At 59.x red is
                // 137, and at 0.x it reaches 255.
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
        /// Only boss gauges change colour for an abnormal state; monster gauges keep their colour.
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
