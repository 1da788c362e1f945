/*
 * Shows the confirmation panel for one expedition task: its NPC, the current grade and the next
 * grade side by side, upgrade prices in gold and gem, and a live countdown of the running task.
 * Init reads the current grade and the next grade from the expedition table using the viewer's
 * task, fills every widget, then starts the UpdateTime coroutine, which ticks once per second
 * until the task ends. The two upgrade handlers check the player's level and currency, then ask
 * the server for the upgrade. The server callback reloads both grades, syncs the wallet and calls
 * Init again. Close unloads the textures Init loaded and stops the countdown.
 */
using BMNet;
using System.Collections;
using UnityEngine;

namespace Ire
{
    public class ExpeditionConfirm : MonoBehaviour
    {
        public dfPanel panel;

        //basic
        public dfLabel title;
        public dfTextureSprite profile;
        public dfTextureSprite hammer;
        public dfLabel npc;
        public dfLabel npcDescription;
        public dfLabel output;
        public dfLabel reward;
        public dfLabel time;
        public dfProgressBar progress;

        //grade level
        public dfPanel before;
        public dfPanel after;

        //upgrade type
        public dfButton gold;
        public dfButton gem;
        public dfEventBinding gold_binding;
        public dfEventBinding gem_binding;
        public dfLabel gold_label;
        public dfLabel gem_label;
        public dfSprite arrowMark;
        public dfSprite lockMark;
        public dfLabel require;

        //time shield type
        public dfButton shield;
        public dfLabel shield_label;

        /// <summary>
        /// Grade row for the task's current index and level; the countdown, reward math and upgrade
        /// prices all read from it.
        /// </summary>
        private SDataExpedition before_data;
        /// <summary>
        /// Grade row for the next level, or null when the current grade is the top one. A null here
        /// disables the upgrade buttons and fills the "after" panel with dashes.
        /// </summary>
        private SDataExpedition after_data;

        /// <summary>
        /// Task viewer handed to Init; it supplies the task and the total, remaining and shield
        /// seconds used by the countdown.
        /// </summary>
        private ExpeditionTaskViewer viewer;

        /// <summary>
        /// Can be called again on an open panel, as OnUpgradeExpedition does, so every widget state
        /// below is set on both branches rather than assumed from defaults.
        /// </summary>
        public void Init(ExpeditionTaskViewer viewer)
        {
            panel.IsVisible = true;

            this.viewer = viewer;

            before_data = SystemDataMgr.Instance.ExpeditionMgr.Find(viewer.Task.expedition_index, viewer.Task.expedition_level);
            after_data = null;

            // A zero UpgradeGold is taken to mean there is no further grade, so after_data stays
            // null and no level+1 lookup is made.
            if (before_data.UpgradeGold != 0)
            {
                after_data = SystemDataMgr.Instance.ExpeditionMgr.Find(viewer.Task.expedition_index, viewer.Task.expedition_level + 1);
            }

            title.Text = string.Format(Util.LocalizedNameString(Util.AppendString(before_data.Index, "_1")), before_data.Grade);

            // Cleared first so the labels stay empty if the random comment lookup below finds no
            // text.
            npc.Text = string.Empty;
            npcDescription.Text = string.Empty;
            profile.Texture = ResourcesMgr.LoadResource(Util.AppendString("UI/NPC/", before_data.NPC)) as Texture2D;

            // Picks one of three comment variants by suffix. Random.Range(0, 100) returns 0–99,
            // and % 3 + 1 maps it to 1–3, e.g. 47 % 3 = 2, so suffix 3.
            SDataLocalize npcLocalize = SystemDataMgr.Instance.LocalizeMgr.Find(Util.AppendString(before_data.NPC_Comment, Random.Range(0, 100) % 3 + 1));
            npc.Text = npcLocalize.Name;
            npcDescription.Text = npcLocalize.Contents;

            // Top grade: nothing to upgrade to, so no arrow, no lock and no requirement text, and
            // both buttons are disabled.
            if (after_data == null)
            {
                arrowMark.IsVisible = false;
                lockMark.IsVisible = false;
                require.IsVisible = false;
                gold.IsEnabled = false;
                gem.IsEnabled = false;
            }
            else
            {
                // The next grade exists but the player's level is too low, so the lock and the
                // localized required level are shown instead of the arrow.
                if (Player.Instance.Level < after_data.RequireLevel)
                {
                    arrowMark.IsVisible = false;
                    lockMark.IsVisible = true;
                    require.IsVisible = true;
                    require.Text = string.Format(Util.LocalizedContentsString("NEEDLEVEL"), after_data.RequireLevel);
                    gold.IsEnabled = false;
                    gem.IsEnabled = false;
                }
                else
                {
                    arrowMark.IsVisible = true;
                    lockMark.IsVisible = false;
                    require.IsVisible = false;
                    gold.IsEnabled = true;
                    gem.IsEnabled = true;
                    // Points the click bindings at this component so the buttons reach the upgrade
                    // methods. This is only done when upgrading is allowed.
                    gold_binding.DataTarget.Component = this;
                    gem_binding.DataTarget.Component = this;
                }
            }

            // Prices always come from before_data, because the cost of leaving the current grade
            // is stored on the current grade's row.
            gold_label.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(before_data.UpgradeGold));
            gem_label.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(before_data.UpgradeGem));

            // Red marks a price the player cannot pay right now. Otherwise the label uses the
            // normal gold-yellow colour.
            if (Player.Instance.Gold < before_data.UpgradeGold)
            {
                gold_label.Color = Color.red;
            }
            else
            {
                gold_label.Color = new Color32(255, 194, 29, 255);
            }

            if (Player.Instance.Gem < before_data.UpgradeGem)
            {
                gem_label.Color = Color.red;
            }
            else
            {
                gem_label.Color = new Color32(255, 194, 29, 255);
            }

            progress.MinValue = 0f;
            // The bar spans the task's whole duration in seconds. UpdateTime sets its value to the
            // elapsed seconds.
            progress.MaxValue = viewer.TotalSec();

            SetExpeditionData(before, before_data);
            // after_data may be null here; SetExpeditionData then writes "-" into the "after"
            // panel.
            SetExpeditionData(after, after_data);

            // Temple tasks grant a buff rather than an amount, so the shield controls are hidden
            // and the countdown runs without reward math.
            if(before_data.Type == ExpeditionType.Temple)
            {
                shield.IsVisible = false;
                shield_label.IsVisible = false;
                output.Text = Util.LocalizedNameString("COMPENSATION");

                StartCoroutine(UpdateTime(false));                
            }
            else
            {
                shield.IsVisible = true;
                shield_label.IsVisible = true;

                // With no active shield the label shows the plain localized text. While a shield
                // is active, the countdown overwrites it with the remaining shield time each tick.
                if (viewer.Task.shield_remain_sec <= 0)
                {
                    shield_label.Text = Util.LocalizedNameString("SHIELDTIMER");
                }

                if (before_data.Type == ExpeditionType.Refinery)
                {
                    // Only Refinery shows the hammer overlay. Close unloads this texture when the
                    // hammer is visible.
                    hammer.IsVisible = true;
                    hammer.Texture = ResourcesMgr.LoadResource("UI/NPC/NPC_Weyland_Hammer") as Texture2D;
                }

                output.Text = Util.LocalizedNameString("OUTPUT");

                StartCoroutine(UpdateTime(true));                
            }
            
            // During the tutorial, opening this panel advances the tutorial overlay by one step.
            if(CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }
        }

        /// <summary>
        /// Walks the direct children of the given panel and fills each one by its GameObject name.
        /// Children with other names are left alone. A null expedition turns every known child into
        /// "-" or an empty icon.
        /// </summary>
        private void SetExpeditionData(dfControl panel, SDataExpedition expedition)
        {
            for (int i = 0, maxCnt = panel.Controls.Count; i < maxCnt; i++)
            {
                dfControl child = panel.Controls[i];

                switch (child.name)
                {
                    case "Expedition":
                        {
                            // The cast assumes a child named "Expedition" is a dfLabel; the same
                            // holds for the other label cases below.
                            dfLabel label = child as dfLabel;                            

                            if (expedition != null)
                            {
                                label.Text = string.Format(Util.LocalizedNameString(Util.AppendString(expedition.Index, "_1")), expedition.Grade);
                            }
                            else
                            {
                                label.Text = "-";
                            }
                        }
                        break;

                    case "Time":
                        {
                            dfLabel label = child as dfLabel;

                            if (expedition != null)
                            {
                                label.Text = Util.ConvertDetailTimeString(expedition.PlayTime);
                            }
                            else
                            {
                                label.Text = "-";
                            }
                        }
                        break;

                    case "Reward":
                        {
                            dfLabel label = child as dfLabel;

                            if (expedition != null)
                            {
                                switch (expedition.Type)
                                {
                                    case ExpeditionType.Mine:
                                        {
                                            // The gap is measured against the current grade. For
                                            // the "before" panel the gap is 0 and only the amount
                                            // is shown. For the "after" panel, rewards of 1200
                                            // against 1000 give a gap of 200, shown on a second
                                            // line as a green ▲ 200.
                                            int gap = expedition.RewardAmount - before_data.RewardAmount;                                            

                                            if (gap > 0)
                                            {
                                                label.Text = Util.AppendString(
                                                    Util.SpriteMarkup("Icon_Gold"), ' ', Util.ConvertNumberForm(expedition.RewardAmount),
                                                    "\n([color \"#00FF00\"]▲[/color] ", Util.ConvertNumberForm(gap), ')'
                                                );
                                            }
                                            else
                                            {
                                                label.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), ' ', Util.ConvertNumberForm(expedition.RewardAmount));
                                            }
                                        }
                                        break;

                                    case ExpeditionType.Catacomb:
                                        {
                                            int gap = expedition.RewardAmount - before_data.RewardAmount;

                                            if (gap > 0)
                                            {
                                                label.Text = Util.AppendString(
                                                    Util.SpriteMarkup("Icon_Bone"), ' ', Util.ConvertNumberForm(expedition.RewardAmount),
                                                    "\n([color \"#00FF00\"]▲[/color] ", Util.ConvertNumberForm(gap), ')'
                                                );
                                            }
                                            else
                                            {
                                                label.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), ' ', Util.ConvertNumberForm(expedition.RewardAmount));
                                            }
                                        }
                                        break;

                                    case ExpeditionType.Refinery:
                                        {
                                            int gap = expedition.RewardAmount - before_data.RewardAmount;

                                            if (gap > 0)
                                            {
                                                // Refinery amounts are counts, so both the amount
                                                // and the gap go through the localized COUNT format
                                                // instead of a currency icon.
                                                label.Text = Util.AppendString(
                                                    string.Format(Util.LocalizedContentsString("COUNT"), Util.ConvertNumberForm(expedition.RewardAmount)),
                                                    "\n([color \"#00FF00\"]▲[/color] ", string.Format(Util.LocalizedContentsString("COUNT"), Util.ConvertNumberForm(gap)), ')'
                                                );
                                            }
                                            else
                                            {
                                                label.Text = string.Format(Util.LocalizedContentsString("COUNT"), Util.ConvertNumberForm(expedition.RewardAmount));
                                            }
                                        }
                                        break;

                                    case ExpeditionType.Temple:
                                        {
                                            // The Temple reward is a buff: its localized name plus
                                            // the buff's duration from the skill table, with no
                                            // gap line.
                                            SDataSkill buffData = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff(expedition.BuffType);
                                            label.Text = Util.AppendString(Util.LocalizedNameString(expedition.BuffType.ToString()), '\n', Util.ConvertDetailCutTimeString(buffData.KeepTime));
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                label.Text = "-";
                            }
                        }
                        break;

                    case "RewardName":
                        {
                            dfLabel label = child as dfLabel;

                            if (expedition != null)
                            {
                                switch (expedition.Type)
                                {
                                    case ExpeditionType.Mine:
                                        label.Text = Util.LocalizedNameString("GOLD");
                                        break;

                                    case ExpeditionType.Catacomb:
                                        label.Text = Util.LocalizedNameString("BONE");
                                        break;

                                    case ExpeditionType.Refinery:
                                        // Refinery reward name: the localized name of the produced
                                        // item, then the localized material label on a second
                                        // line.
                                        label.Text = Util.AppendString(Util.LocalizedNameString(expedition.RewardIndex.ToString()), '\n', Util.LocalizedNameString("COMPOSEMATERIAL"));
                                        break;

                                    case ExpeditionType.Temple:
                                        label.Text = Util.LocalizedNameString(expedition.BuffType.ToString());
                                        break;
                                }
                            }
                            else
                            {
                                label.Text = "-";
                            }
                        }
                        break;

                    case "Icon":
                        {
                            dfSprite sprite = child as dfSprite;

                            if (expedition != null)
                            {
                                switch (expedition.Type)
                                {
                                    case ExpeditionType.Mine:
                                        sprite.IsInteractive = false;
                                        sprite.SpriteName = "Icon_Gold";
                                        break;

                                    case ExpeditionType.Catacomb:
                                        sprite.IsInteractive = false;
                                        sprite.SpriteName = "Icon_Bone";
                                        break;

                                    case ExpeditionType.Refinery:
                                        // The icon comes from the produced item's table row.
                                        SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(expedition.RewardIndex, false);

                                        sprite.IsInteractive = false;
                                        sprite.SpriteName = item.IconName;
                                        break;

                                    case ExpeditionType.Temple:
                                        SDataSkill skillData = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff(expedition.BuffType);

                                        sprite.SpriteName = skillData.IconName;
                                        // Only the Temple buff icon is interactive, so its tooltip
                                        // with the buff description can show. The other types turn
                                        // interaction off.
                                        sprite.IsInteractive = true;
                                        child.Tooltip = Util.LocalizedTooltipString(expedition.BuffType.ToString());
                                        break;
                                }
                            }
                            else
                            {
                                sprite.SpriteName = string.Empty;
                                sprite.IsInteractive = false;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The format string is built once from the current grade. The loop then refreshes time,
        /// progress, reward and shield text every second until the viewer reports no time left.
        /// </summary>
        private IEnumerator UpdateTime(bool check_reward)
        {
            string format = string.Empty;

            switch (before_data.Type)
            {
                case ExpeditionType.Mine:
                    // Mine and Catacomb use the reward type's icon followed by a {0} slot for the
                    // amount earned so far.
                    format = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", before_data.RewardType)), ' ', "{0}");
                    break;

                case ExpeditionType.Catacomb:
                    format = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", before_data.RewardType)), ' ', "{0}");
                    break;

                case ExpeditionType.Temple:
                    // For Temple the "format" is just the buff name; it is shown as-is because
                    // check_reward is false for this type.
                    format = Util.LocalizedNameString(before_data.BuffType.ToString());
                    break;

                case ExpeditionType.Refinery:
                    format = Util.LocalizedContentsString("COUNT");
                    break;
            }

            while (viewer.RemainSec() > 0)
            {
                time.Text = Util.ConvertDetailTimeString(viewer.RemainSec());
                // Elapsed seconds = total − remaining. For example, a 3600 s task with 2700 s left
                // gives a value of 900.
                progress.Value = progress.MaxValue - viewer.RemainSec();

                if (check_reward)
                {
                    // The reward grows in proportion to elapsed time and is floored. With
                    // RewardAmount 1000 and 900 of 3600 seconds elapsed: 1000 × 0.25 = 250.
                    reward.Text = string.Format(format, Util.ConvertNumberForm(Mathf.FloorToInt(before_data.RewardAmount * (progress.Value / progress.MaxValue))));
                }
                else
                {
                    reward.Text = format;
                }

                if (viewer.ShieldSec() > 0)
                {
                    shield_label.Text = string.Format(Util.LocalizedContentsString("SHIELDTIMER"), Util.ConvertSimpleTimeString(viewer.ShieldSec()));
                }

                // One-second tick. The remaining time is read from the viewer each pass, so a
                // skipped frame does not drift the display.
                yield return new WaitForSeconds(1.0f);
            }

            // The loop only exits when the task's time is up, and the confirmation is then closed
            // through the camp manager.
            CampMgr.Instance.Close();            
        }

        private string UpdateReward()
        {            
            return Util.ConvertNumberForm(Mathf.FloorToInt(before_data.RewardAmount * (progress.Value / progress.MaxValue)));
        }

        /// <summary>
        /// The checks run in a fixed order, each showing a toast and stopping: top grade, then
        /// required level, then gem balance. Only if all pass is the server asked to upgrade, with
        /// the result going to OnUpgradeExpedition.
        /// </summary>
        public void UpgradeExpeditionByGem()
        {
            if (after_data == null)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("MAX_GRADE"));
                return;
            }

            if (after_data.RequireLevel > Player.Instance.Level)
            {
                CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDLEVEL"), after_data.RequireLevel));
                return;
            }

            if (before_data.UpgradeGem > Player.Instance.Gem)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                return;
            }

            WebController.Instance.UpgradeExpedition(before_data.Index, 
                BMNet.TradeType.Gem, OnUpgradeExpedition<object>);
        }

        /// <summary>
        /// Same checks and order as the gem version, but against the gold balance and with the gold
        /// trade type.
        /// </summary>
        public void UpgradeExpeditionByGold()
        {
            if (after_data == null)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("MAX_GRADE"));
                return;
            }

            if(after_data.RequireLevel > Player.Instance.Level)
            {
                CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("NEEDLEVEL"), after_data.RequireLevel));
                return;
            }

            if(before_data.UpgradeGold > Player.Instance.Gold)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
                return;
            }

            WebController.Instance.UpgradeExpedition(before_data.Index, 
                BMNet.TradeType.Gold, OnUpgradeExpedition<object>);
        }

        /// <summary>
        /// Server callback for both upgrade paths. It rebuilds the current and next grade from the
        /// returned task, shows the level-up popup, lets the viewer apply the new reward, syncs the
        /// wallet, then re-runs Init so the panel shows the new grade.
        /// </summary>
        private void OnUpgradeExpedition<T>(T data)
        {
            var res = data as Res_ExpeditionUpgrade;

            before_data = SystemDataMgr.Instance.ExpeditionMgr.Find(res.task.expedition_index, res.task.expedition_level);
            after_data = null;

            // Same rule as Init: a zero UpgradeGold on the new grade means it is the top one, so
            // after_data stays null.
            if (before_data.UpgradeGold != 0)
            {
                after_data = SystemDataMgr.Instance.ExpeditionMgr.Find(res.task.expedition_index, res.task.expedition_level + 1);
            }

            Popup popup = PopupMgr.AddPopup(PopupType.LEVELUP, OnCloseLevelUp);
            popup.SetData(res.task.expedition_level);

            viewer.UpgradeReward(res);

            AudioController.Play("UI_LEVELUP");

            // The wallet is taken from the server's remaining values rather than subtracted
            // locally, then the camp's player display is refreshed.
            Player.Instance.Gold = res.remain_gold;
            Player.Instance.Gem = res.remain_gem;
            CampMgr.Instance.SetPlayerData();

            // The viewer to re-init with is found in the scene by the concrete viewer type
            // matching the expedition type.
            switch (before_data.Type)
            {
                case ExpeditionType.Mine:                    
                    Init(FindObjectOfType<MineTaskViewer>());
                    break;

                case ExpeditionType.Catacomb:             
                    Init(FindObjectOfType<CatacombTaskViewer>());
                    break;

                case ExpeditionType.Temple:                    
                    Init(FindObjectOfType<TempleTaskViewer>());
                    break;

                case ExpeditionType.Refinery:                    
                    Init(FindObjectOfType<RefineryTaskViewer>());
                    break;
            }
        }

        /// <summary>
        /// Closing the level-up popup is forwarded to the viewer, whatever the is_ok value.
        /// </summary>
        private void OnCloseLevelUp(bool is_ok)
        {
            viewer.OnCloseLevelUp();            
        }

        public void SelectShield()
        {
            // Assumes the current camp section is the expedition section, which opens the shield
            // confirmation for the same viewer.
            var section = CampMgr.Instance.CurSection as ExpeditionSection;
            section.ViewShieldConfirm(viewer);
        }

        public void Close()
        {
            // The hammer is only unloaded when it is visible, which matches the Refinery-only load
            // in Init.
            if (hammer != null && hammer.IsVisible)
            {
                hammer.IsVisible = false;
                ResourcesMgr.UnLoadResource("UI/NPC/NPC_Weyland_Hammer");
            }

            if (profile.Texture != null)
            {
                // The unload path is rebuilt from the texture's name with the same "UI/NPC/"
                // prefix Init used to load it.
                ResourcesMgr.UnLoadResource(Util.AppendString("UI/NPC/", profile.Texture.name));                
            }            

            before_data = null;
            after_data = null;

            // Stops the UpdateTime countdown so it does not keep writing to hidden widgets or
            // close the camp later.
            StopAllCoroutines();

            panel.IsVisible = false;
        }
    }
}
