/*
 * Drives the HUD for quest scenes: it fills the sub-quest labels and the scene title once at
 * start, shows the local player's damage numbers, and keeps one health gauge per boss, comrade,
 * actor or monster. Gauges are stored in dictionaries keyed by controller. InitHP creates boss,
 * comrade and actor gauges, and UpdateHP and AbnormalMonsterHPGauge look them up. RemoveHP takes
 * them out again. Monster gauges are made the first time a living monster takes damage, and
 * RemoveHP hides them and returns them to a queue for reuse. The potion label must be handed in
 * through SetPortionLabel before RefreshPotionCount can write to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class PrologueHUD : PlayerHUD
    {
        /// <summary>
        /// Panel whose children named SubQuest1, SubQuest2 and SubQuest3 are dfLabels that
        /// SetSubQuest fills; children with any other name are left alone.
        /// </summary>
        public dfPanel subQuestPanel;
        /// <summary>
        /// Tween group that PlaySubAchivementTween restarts.
        /// </summary>
        public dfTweenGroup subQuestTween;
        /// <summary>
        /// Optional; Start writes the scene name into it only when it is assigned.
        /// </summary>
        public dfLabel scene_name;

        /// <summary>
        /// Only SetPortionLabel assigns this; until then it is null and RefreshPotionCount has
        /// nothing to write to.
        /// </summary>
        private dfLabel potion_count;

        /// <summary>
        /// Writes each sub-quest label from the achievement data. It only runs for QUEST, MAIN and
        /// TELEPORT quests. With no game data or any other quest type the labels keep their
        /// existing text.
        /// </summary>
        void SetSubQuest()
        {
            if (GameMgr.game_data == null || GameMgr.game_data.QuestType == QuestType.PVP)
            {
                return;
            }

            switch (GameMgr.game_data.QuestType)
            {
                case QuestType.QUEST:
                case QuestType.MAIN:
                case QuestType.TELEPORT:
                    break;
                default:
                    return;
            }

            // One pass over the children; the child's name picks which of the three SubQuest ids
            // feeds it.
            int children_count = subQuestPanel.Controls.Count;
            for (var i = 0; i < children_count; i++)
            {
                var child = subQuestPanel.Controls[i];

                switch (child.name)
                {
                    case "SubQuest1":
                        string reward1 = string.Empty;
                        // The first matching achievement supplies the reward. The localized
                        // contents string is the format template, and RewardAmount, after
                        // Util.ReviseFloatError with 2, fills its {0}.
                        List<SDataAchievement> subAchivementList1 = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest1);
                        if (subAchivementList1 != null && subAchivementList1.Count > 0)
                        {
                            reward1 = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest1.ToString()), Util.ReviseFloatError(subAchivementList1[0].RewardAmount, 2));
                        }
                        else
                        {
                            // With no matching achievement the reward is empty, so the label ends
                            // with an empty pair of brackets after the quest name.
                            reward1 = string.Empty;
                        }

                        dfLabel subQuestLabel1 = child as dfLabel;
                        // The reward goes in brackets after the localized quest name, inside dfGUI
                        // color markup so it is drawn in a separate color.
                        subQuestLabel1.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest1.ToString()) + " [color #B89867](" + reward1 + ")[/color]";
                        break;
                    // Same steps as SubQuest1, driven by SubQuest2.
                    case "SubQuest2":
                        string reward2 = string.Empty;
                        List<SDataAchievement> subAchivementList2 = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest2);
                        if (subAchivementList2 != null && subAchivementList2.Count > 0)
                        {
                            reward2 = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest2.ToString()), Util.ReviseFloatError(subAchivementList2[0].RewardAmount, 2));
                        }
                        else
                        {
                            reward2 = string.Empty;
                        }

                        dfLabel subQuestLabel2 = child as dfLabel;
                        subQuestLabel2.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest2.ToString()) + " [color #B89867](" + reward2 + ")[/color]";
                        break;
                    // Same steps as SubQuest1, driven by SubQuest3.
                    case "SubQuest3":
                        string reward3 = string.Empty;
                        List<SDataAchievement> subAchivementList3 = SystemDataMgr.Instance.AchievementMgr.Find(GameMgr.game_data.SubQuest3);
                        if (subAchivementList3 != null && subAchivementList3.Count > 0)
                        {
                            reward3 = string.Format(Util.LocalizedContentsString(GameMgr.game_data.SubQuest3.ToString()), Util.ReviseFloatError(subAchivementList3[0].RewardAmount, 2));
                        }
                        else
                        {
                            reward3 = string.Empty;
                        }

                        dfLabel subQuestLabel3 = child as dfLabel;
                        subQuestLabel3.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest3.ToString()) + " [color #B89867](" + reward3 + ")[/color]";
                        break;
                }
            }
        }

        /// <summary>
        /// Empty, so this HUD prepares no title.
        /// </summary>
        protected override void SetTitle()
        {
        }

        /// <summary>
        /// Yields a single frame and finishes, so a caller waiting on it resumes on the next frame.
        /// </summary>
        public override IEnumerator PlayTitle()
        {
            yield return null;
        }

        /// <summary>
        /// Reset comes before Play so the tween starts from its beginning even if it has already
        /// played.
        /// </summary>
        void PlaySubAchivementTween()
        {
            subQuestTween.Reset();
            subQuestTween.Play();
        }

        protected override void Start()
        {
            // The base setup runs before the sub-quest and scene labels are written.
            base.Start();

            SetSubQuest();

            if (scene_name != null && GameMgr.game_data != null)
            {      
                // The localized name of the scene index is a format template. Its {0} is the
                // localized name of the key that Util.AppendString builds from "QUESTLEVEL" and
                // gm.QuestLevel.
                var localizedKey = Util.LocalizedNameString(GameMgr.game_data.Index.ToString());
                scene_name.Text = string.Format(localizedKey, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", gm.QuestLevel)));
            }

            // PVP games clear the combo display.
            if (GameMgr.game_data != null && GameMgr.game_data.QuestType == QuestType.PVP)
            {
                ClearCombo();
            }
        }

        /// <summary>
        /// Pool of hidden monster gauges. RemoveHP fills it and UpdateHP drains it before it loads
        /// a new prefab.
        /// </summary>
        private Queue<MonsterGauge> gauge_queue = new Queue<MonsterGauge>();
        private Dictionary<MoveController, MonsterGauge> monster_gauges = new Dictionary<MoveController, MonsterGauge>();
        /// <summary>
        /// Boss gauges are toasts in bossHPList, so removing one goes through RemoveToast, not
        /// SetActive.
        /// </summary>
        private Dictionary<MoveController, BossGauge> boss_gauges = new Dictionary<MoveController, BossGauge>();
        /// <summary>
        /// Holds entries for both ComradeController and ActorController, since both use the
        /// ComradeHP prefab.
        /// </summary>
        private Dictionary<MoveController, ComradeGauge> comrade_gauges = new Dictionary<MoveController, ComradeGauge>();

        /// <summary>
        /// Builds a gauge for bosses, comrades and actors; any other controller gets nothing here,
        /// and monsters get theirs in UpdateHP. Only the boss branch checks for an existing entry.
        /// Calling it twice for the same comrade or actor makes Dictionary.Add throw, so each must
        /// be initialized once.
        /// </summary>
        public override void InitHP(MoveController controller)
        {
        	if (controller is BossController)
        	{
        		if (!boss_gauges.ContainsKey(controller))
                {
                    GameObject hpPrefab = ResourcesMgr.LoadResource("UI/HUD/BossHP") as GameObject;
                    // The boss gauge is added to the boss list panel and also registered as a
                    // toast there. RemoveHP later removes it through gauge.hp.
                    dfControl prefab_panel = bossHPList.panel.AddPrefab(hpPrefab);
                    bossHPList.AddToast(prefab_panel);

                    BossGauge gauge = prefab_panel.GetComponent<BossGauge>();
                    MonsterController monsterController = controller as MonsterController;
                    boss_gauges.Add(controller, gauge);

                    gauge.InitGauge(monsterController);
                }
        	}
            else if (controller is ComradeController)
            {
                ComradeController comrade = controller as ComradeController;
                if (comrade != null)
                {
                    GameObject hpPrefab = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
                    dfControl prefab_panel = information.AddPrefab(hpPrefab);

                    ComradeGauge gauge = prefab_panel.GetComponent<ComradeGauge>();
                    gauge.InitGauge(comrade.Comrade_Name, string.Empty, comrade);

                    comrade_gauges.Add(comrade, gauge);
                }
            }
            else if (controller is ActorController)
            {
                // Actors reuse the comrade gauge prefab and go under the information panel like
                // comrades.
                GameObject actorPrefab = ResourcesMgr.LoadResource("UI/HUD/ComradeHP") as GameObject;
                dfControl prefab_panel = information.AddPrefab(actorPrefab);

                ComradeGauge gauge = prefab_panel.GetComponent<ComradeGauge>();
                ActorController actor = controller as ActorController;
                // The label joins a "Lv" prefix and the controller level, a space, and the actor
                // name.
                gauge.InitGauge(Util.AppendString("Lv", controller.Level, ' ', actor.Actor_Name), string.Empty, actor);

                comrade_gauges.Add(controller, gauge);
            }
        }

        /// <summary>
        /// The type tests run in order, so a controller that is a BossController takes the boss
        /// branch even if it also matches MonsterController. A controller matching none of the
        /// branches, or a dead monster, changes nothing.
        /// </summary>
        public override void UpdateHP(MoveController controller, Affect_Damage affect, Ability ability)
        {
            if (controller is PlayerController)
            {
                // Damage numbers show only while the player's HP bar is visible.
                if (hp.IsVisible)
                {
                    // Dropping the pending hide first makes each hit restart the one-second
                    // display: hits at 0 s and 0.6 s hide the number at 1.6 s, not at 1.0 s.
                    CancelInvoke("HidePlayerDamage");
                    
                    damage.IsVisible = true;
                    // Physical damage rounded down, so 12.7 shows as "12".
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
                        // Poison and explosion have their own colors; every other affect is
                        // colored by its creator's element.
                        Util.SetElementDamageColor(damage, affect.Creator.ElementType);
                    }
                    
                    Util.SetDamageSize(damage, affect.Creator.ElementType, ability);
                    
                    if (affect.IsCritical())
                    {
                        // Applied after SetDamageSize, so a critical hit shows 30% larger than a
                        // normal hit of the same element and ability.
                        damage.TextScale *= 1.3f;
                    }

                    tween.Reset();
                    tween.Play();

                    // Invoked by method name, so renaming HidePlayerDamage breaks the hide.
                    Invoke("HidePlayerDamage", 1);
                }
            }
            else if (controller is BossController)
            {
                BossGauge gauge = null;
                if (boss_gauges.TryGetValue(controller, out gauge))
                {
                    gauge.UpdateGauge(affect, ability);
                }
            }
            else if (controller is ComradeController || controller is ActorController)
            {
                ComradeGauge gauge = null;
                if (comrade_gauges.TryGetValue(controller, out gauge))
                {
                    gauge.UpdateGauge(affect, ability);
                }
            }
            else if (controller is MonsterController && controller.HP.IsAlive)
            {
                MonsterGauge gauge = null;
                if (!monster_gauges.TryGetValue(controller, out gauge))
                {
                    // A pooled gauge is reactivated before a new prefab is loaded.
                    if (gauge_queue.Count > 0)
                    {
                        gauge = gauge_queue.Dequeue();
                        gauge.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameObject hpPrefab = ResourcesMgr.LoadResource("UI/HUD/MonsterHP") as GameObject;
                        dfControl prefab_panel = this.information.AddPrefab(hpPrefab);
                        gauge = prefab_panel.GetComponent<MonsterGauge>();
                    }
                    // The gauge is bound to this monster and registered before the update, so
                    // later hits take the lookup path.
                    gauge.InitGauge(controller as MonsterController);
                    monster_gauges.Add(controller, gauge);
                }
                gauge.UpdateGauge(affect, ability);
            }
        }

        /// <summary>
        /// Undoes InitHP or UpdateHP for one controller; a controller with no gauge is ignored.
        /// </summary>
        public override void RemoveHP(MoveController controller)
        {
            if (controller is BossController)
            {
                BossGauge gauge = null;
                if (boss_gauges.TryGetValue(controller, out gauge))
                {
                    bossHPList.RemoveToast(gauge.hp);
                    boss_gauges.Remove(controller);
                }
            }
            else if (controller is ComradeController || controller is ActorController)
            {
                ComradeGauge gauge = null;
                if (comrade_gauges.TryGetValue(controller, out gauge))
                {
                    // Comrade and actor gauges are only hidden, not pooled, so a later InitHP
                    // loads a new prefab.
                    gauge.gameObject.SetActive(false);
                    comrade_gauges.Remove(controller);
                }
            }
            else
            {
                MonsterController monsterController = controller as MonsterController;
                if(monsterController != null)
                {
                    MonsterGauge gauge = null;
                    if (monster_gauges.TryGetValue(controller, out gauge))
                    {
                        // Monster gauges return to the queue hidden, ready for UpdateHP to reuse
                        // for another monster.
                        gauge_queue.Enqueue(gauge);
                        gauge.gameObject.SetActive(false);
                        monster_gauges.Remove(controller);
                    }
                }
            }
        }

        /// <summary>
        /// Called only through Invoke by name from UpdateHP.
        /// </summary>
        void HidePlayerDamage()
        {
            damage.IsVisible = false;
        }

        public override void RefreshPotionCount()
        {
            // Shows gm.Recovery as the potion count.
            potion_count.Text = gm.Recovery.ToString();
        }

        public override void SetPortionLabel(dfLabel label)
        {
            // Stores the label and writes the current count into it straight away.
            potion_count = label;
            RefreshPotionCount();
        }

        /// <summary>
        /// Only recolors a gauge that already exists; it never creates one, and a dead monster's
        /// gauge is left alone. The color comes from Util.GetAbnormalHPColor for the given state.
        /// </summary>
        public override void AbnormalMonsterHPGauge(MoveController controller, AbnormalType abnormal)
        {
            if (controller is BossController)
            {
                BossGauge gauge = null;
                if (boss_gauges.TryGetValue(controller, out gauge))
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
