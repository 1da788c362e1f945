/*
 * Builds and animates the result screen after a despair run is cleared. SetData fills in the play
 * time, a rank based on play time, the gold, exp and soul gains, the exp bar's start and end, and
 * a hidden reward list, and it picks the next act and decides on auto retry. SetPopupContents
 * hides the panels and StartPopup reveals the reward panel; the public methods then advance the
 * sequence. StartReward reveals the items and then the buttons. EndTween shows the list unless a
 * level-up is pending, in which case LevelUp plays its animation and shows the list two seconds
 * later. OnOK and OnCancel both clear the despair manager and stop every coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;
using UnityEngine;

namespace Ire
{
    public class DespairSuccess : Popup
    {
        #region ------------------------ Unity Member ------------------------
        public dfSprite rank;
        public dfLabel time;
        public dfLabel gold;
        public dfLabel exp;
        public dfLabel soul;

        public dfProgressBar expValue;
        public dfLabel expPercent;
        public dfTweenFloat expTween;
        public dfTweenVector3 levelTween;
        public dfLabel level;

        public dfLabel clear;
        public dfPanel reward;
        public dfPanel button;
        public dfButton next;
        public dfPanel items;
        public dfPanel itemList;
        public Coverflow coverflow;
        public dfLabel levelPackage;

        public dfTweenGroup clearTween;
        public dfTweenGroup rewardTween;
        public dfTweenVector3 listTween;
        public dfLabel retryTimer;
        #endregion

        #region ------------------------ view member ------------------------
        /// <summary>
        /// Read from Player in SetData and cleared by LevelUp, so the level-up animation runs at
        /// most once.
        /// </summary>
        private bool is_levelup;
        /// <summary>
        /// Holds ViewList when there is no level-up and null otherwise, because in that case
        /// HideLevel shows the list.
        /// </summary>
        private Action end_tween;
        /// <summary>
        /// Checked at the end of ViewReward to decide whether the AutoRetry countdown starts.
        /// </summary>
        private bool auto_retry;
        private List<dfControl> rewardItems = new List<dfControl>();
        /// <summary>
        /// AutoRetry decrements this before showing it, so the first value seen is 9.
        /// </summary>
        private int remainTime = 10;
        #endregion

        #region ------------------------ override method ------------------------
        /// <summary>
        /// Does not call base.FadeIn; the base fade runs only when StartFade is invoked.
        /// </summary>
        protected override void FadeIn()
        {
            if(PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }

            clearTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
        }
        
        public override void SetData<T>(T data)
        {
            GameMgr gm = Util.GetGameManager();
            
            Res_SuccessDespair resData = data as Res_SuccessDespair;

            // Playtime
            time.Text = Util.ConvertDetailTimeString(gm.PlayTime);

            // Rank
            float playTime = gm.PlayTime;
            // The rank and soul bonus depend on play time alone, and the bonus is a floored share
            // of the run's Soul. For example, Soul 200 and play time 30 give Rank_S and
            // floor(200*0.2)=40. Any time over 90 gives Rank_D and no bonus.
            int sealAmount = GameMgr.game_data.Soul;
            if (playTime <= 25) { rank.SpriteName = "Rank_SS"; sealAmount = Mathf.FloorToInt(sealAmount * 0.3f); }
            else if (playTime <= 35) { rank.SpriteName = "Rank_S"; sealAmount = Mathf.FloorToInt(sealAmount * 0.2f); }
            else if (playTime <= 50) { rank.SpriteName = "Rank_A"; sealAmount = Mathf.FloorToInt(sealAmount * 0.15f); }
            else if (playTime <= 70) { rank.SpriteName = "Rank_B"; sealAmount = Mathf.FloorToInt(sealAmount * 0.1f); }
            else if (playTime <= 90) { rank.SpriteName = "Rank_C"; sealAmount = Mathf.FloorToInt(sealAmount * 0.05f); }
            else { rank.SpriteName = "Rank_D"; sealAmount = 0; }

            // gain
            gold.Text = Util.AppendString('+', Util.ConvertNumberForm(resData.get_gold), " (+", Util.ConvertNumberForm(resData.reward_gold), ')');
            exp.Text = Util.AppendString('+', Util.ConvertNumberForm(resData.get_exp), " (+", Util.ConvertNumberForm(resData.reward_exp), ')');
            // The bracketed bonus is left out when sealAmount is 0, so Rank_D shows only "+Soul".
            soul.Text = Util.AppendString('+', GameMgr.game_data.Soul, sealAmount <= 0 ? string.Empty : Util.AppendString(" (+", Util.ConvertNumberForm(sealAmount), ")"));

            // exp bar
            long playerCurrentEXP = Player.Instance.EXP - resData.get_exp - resData.reward_exp;
            // playerCurrentEXP subtracts both gains from the current EXP, which gives the EXP
            // before this run. The level row is looked up from that value, so the bar starts
            // inside the pre-run level.
            SDataPlayer sPlayer = SystemDataMgr.Instance.PlayerMgr.FindByExp(playerCurrentEXP);
            expValue.MinValue = 0;
            // The bar spans the level's inclusive range: Start_Exp 1000 and End_Exp 1999 give
            // MaxValue 1000, and a pre-run EXP of 1500 gives Value 500.
            expValue.MaxValue = (sPlayer.End_Exp + 1) - sPlayer.Start_Exp;
            expValue.Value = playerCurrentEXP - sPlayer.Start_Exp;
            expTween.StartValue = playerCurrentEXP - sPlayer.Start_Exp;

            // level
            level.Text = Player.Instance.Level.ToString();

            // level up
            is_levelup = Player.Instance.IsLevelUp;
            // On level-up the tween fills the bar to its end (1000 in the example) and HideLevel
            // shows the list. Otherwise the tween stops at the current EXP (1800 gives 800) and
            // EndTween shows the list.
            if (is_levelup)
            {
                // The level package label shows only on level-up with a non-zero shop_index.
                levelPackage.IsVisible = (resData.shop_index != 0);

                expTween.EndValue = (sPlayer.End_Exp + 1) - sPlayer.Start_Exp;
                end_tween = null;
            }
            else
            {
                levelPackage.IsVisible = false;

                expTween.EndValue = Player.Instance.EXP - sPlayer.Start_Exp;
                end_tween = ViewList;
            }

            // reward
            GameObject itemPrefab = (GameObject)ResourcesMgr.LoadResource("UI/HUD/RewardItem");
            List<SDataPackage> rewardItemList = SystemDataMgr.Instance.PackageMgr.Find(GameMgr.game_data.ClearReward);
            for (int i = 0, count = rewardItemList.Count; i < count; i++)
            {
                SetRewardItem(itemPrefab, rewardItemList[i]);
            }
            // Cleared only after the loop has used the returned list.
            SystemDataMgr.Instance.PackageMgr.Clear();

            coverflow.Reset();
            items.IsVisible = false;
            itemPrefab = null;

            // next
            next.IsEnabled = false;
            // Takes the first entry, in GetAllDespair's order, whose Name is above the current Act
            // and whose QuestLevel matches. If there is none, the next button stays disabled.
            foreach (SDataDespair act in SystemDataMgr.Instance.DespairMgr.GetAllDespair())
            {
                if (act.Name > GameMgr.game_data.Act && act.QuestLevel == GameMgr.game_data.QuestLevel)
                {
                    DespairMgr.DespairData = act;
                    next.IsEnabled = true;

                    // Auto retry needs auto play plus a Gasoline buff with time left, and the
                    // first Gasoline buff decides it. With auto play on but no Gasoline buff,
                    // auto_retry keeps its earlier value, which is false on a new instance.
                    if (gm.Auto_Play)
                    {
                        for (int i = 0; i < Player.Instance.Buff.Count; i++)
                        {
                            if (Player.Instance.Buff[i].type == (int)SkillEffectType.Gasoline)
                            {
                                if (Player.Instance.Buff[i].remain_sec > 0)
                                {
                                    auto_retry = true;
                                }
                                else
                                {
                                    auto_retry = false;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        auto_retry = false;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Adds one hidden entry per package row and records it in rewardItems for ViewReward. The
        /// children are filled by name, using RewardAmount for the count and always hiding both
        /// bonus labels.
        /// </summary>
        private void SetRewardItem(GameObject itemPrefab, SDataPackage item)
        {
            dfControl dfItem = itemList.AddPrefab(itemPrefab);
            dfItem.AllowSignalEvents = false;
            dfItem.IsVisible = false;
            rewardItems.Add(dfItem);

            SDataItem sItem = SystemDataMgr.Instance.ItemMgr.Find(item.ItemIndex, false);
            Color32 itemColor = Util.GetItemGradeColor(sItem.Grade);

            int count = dfItem.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl control = dfItem.Controls[i];
                switch (control.name)
                {
                    case "Name":
                        dfLabel itemName = control as dfLabel;
                        itemName.Text = Util.LocalizedNameString(sItem.Localize);
                        itemName.Color = itemColor;
                        break;
                    case "Count":
                        if (sItem.MaxCount > 1)
                        {
                            dfLabel count_text = control as dfLabel;
                            count_text.Text = Util.AppendString('x', item.RewardAmount);
                        }
                        else
                        {
                            control.IsVisible = false;
                        }
                        break;
                    case "Icon":
                        dfSprite icon = control as dfSprite;
                        icon.SpriteName = sItem.IconName;
                        break;
                    case "IconBack":
                        dfSprite goods_frame = control as dfSprite;
                        goods_frame.SpriteName = Util.GetItemRarityFrame(sItem.Rarity);
                        break;
                    case "Grade":
                        dfLabel itemGrade = control as dfLabel;
                        itemGrade.Text = Util.GetItemGradeString(sItem.Grade);
                        itemGrade.Color = itemColor;
                        break;
                    case "Step":
                        if (sItem.Category == ItemCategory.Weapon || sItem.Category == ItemCategory.Amulet)
                        {
                            control.IsVisible = true;

                            dfLabel itemStep = control as dfLabel;
                            itemStep.Text = Util.GetItemGradeStep(sItem.Step);
                            break;
                        }
                        else
                        {
                            control.IsVisible = false;
                        }
                        break;
                    case "ClearBonus":
                        control.IsVisible = false;
                        break;
                    case "FirstClearBonus":
                        control.IsVisible = false;
                        break;
                }
            }
        }

        protected override void SetPopupContents()
        {
            clear.IsVisible = false;
            reward.IsVisible = false;
            button.IsVisible = false;
        }

        protected override void StartPopup()
        {
            reward.IsVisible = true;
            rewardTween.Reset();
            rewardTween.Play();
            Fade = null;
        }
        #endregion
        #region ------------------------ DFGUI method ------------------------
        /// <summary>
        /// Runs the base fade that FadeIn skips.
        /// </summary>
        public void StartFade()
        {
            
            base.FadeIn();
        }
        public void StartReward()
        {
            StartCoroutine(ViewReward());
        }
        /// <summary>
        /// Reveals the entries in creation order, 0.2 seconds apart. For each one it centers the
        /// coverflow on that entry and sends Play to it, so five entries take about one second.
        /// List interaction stays blocked until every entry is shown. Then the buttons appear, and
        /// either the auto-retry countdown starts or its label is hidden.
        /// </summary>
        private IEnumerator ViewReward()
        {
            itemList.IsInteractive = false;
            itemList.AllowSignalEvents = false;


            int count = rewardItems.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl control = rewardItems[i];
                control.AllowSignalEvents = false;
                control.IsInteractive = false;
                control.IsVisible = true;

                coverflow.ForceRecenter(i);
                control.SendMessage("Play");

                Util.PlayParticle("Particle/UI/UI_Mission_Reward_01", itemList.CachedTransform);
                yield return new WaitForSeconds(0.2f);
            }
            for (int i = 0; i < count; i++)
            {
                dfControl control = rewardItems[i];
                control.IsInteractive = true;
            }

            dfGUIManager.RefreshAll(true);


            itemList.IsInteractive = true;
            itemList.AllowSignalEvents = true;

            button.IsVisible = true;
            panel.IsInteractive = true;

            if (auto_retry == true)
            {
                StartCoroutine(AutoRetry());
            }
            else
            {
                retryTimer.IsVisible = false;
            }
        }

        /// <summary>
        /// Runs what SetData chose: ViewList when there is no level-up, nothing when there is one.
        /// </summary>
        public void EndTween()
        {
            if (end_tween != null)
            {
                end_tween();
            }
        }
        /// <summary>
        /// The level-up branch runs at most once because the flag is cleared first. Either way, the
        /// bar then switches to a 0..1 scale from NormalizedEXP, so 0.456 shows 45%.
        /// </summary>
        public void LevelUp()
        {
            if (is_levelup == true)
            {   
                is_levelup = false;

                Util.PlayParticle("Particle/UI/UI_Levelup_01");

                reward.IsVisible = false;
                levelTween.Play();
                Invoke("HideLevel", 2f);
            }

            float normalizedEXP = Player.Instance.NormalizedEXP;
            expValue.MinValue = 0;
            expValue.MaxValue = 1;
            expValue.Value = normalizedEXP;
            expPercent.Text = Util.AppendString(Mathf.FloorToInt(normalizedEXP * 100), '%');
        }
        private void ViewList()
        {
            items.IsVisible = true;
            listTween.Play();
        }
        public void PlayRankParticle()
        {
            Util.PlayParticle("Particle/UI/UI_Mission_Grade_01", rank.CachedTransform);
        }
        /// <summary>
        /// Shows the reward panel again and plays levelTween from Vector3.one to (0,1,0), then
        /// shows the list.
        /// </summary>
        private void HideLevel()
        {
            reward.IsVisible = true;
            levelTween.StartValue = Vector3.one;
            levelTween.EndValue = new Vector3(0, 1, 0);
            levelTween.Reset();
            levelTween.Play();

            ViewList();
        }

        /// <summary>
        /// Reads expValue.MaxValue as the level span, so it must run before LevelUp sets MaxValue
        /// to 1. With start 500, end 800 and span 1000, the label counts from 50% to 80% over half
        /// a second.
        /// </summary>
        public void PlayTweenExpValue()
        {
            StartCoroutine(IncreaseNumber(expPercent, expTween.StartValue / expValue.MaxValue * 100f, expTween.EndValue / expValue.MaxValue * 100f, 0.5f));
        }

        /// <summary>
        /// Each frame adds gap times deltaTime over duration. When start is not below end, the loop
        /// is skipped. The last line writes end because the final step can overshoot it.
        /// </summary>
        private IEnumerator IncreaseNumber(dfLabel label, float start, float end, float duration)
        {
            var gap = end - start;

            while (start < end)
            {
                label.Text = Util.AppendString(Mathf.FloorToInt(start), '%');
                yield return new WaitForEndOfFrame();
                start += gap * (Time.deltaTime / duration);
            }

            label.Text = Util.AppendString(Mathf.FloorToInt(end), '%');
        }

        /// <summary>
        /// With a full inventory only a toast appears and the popup stays open. The despair data is
        /// still cleared, and every coroutine stops, including the auto-retry countdown.
        /// </summary>
        public override void OnOK()
        {
            if (Player.Instance.InvenMgr.IsMax == true)
            {
                PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
            }
            else
            {
                base.OnOK();
                // Set after closing, so the next button cannot be pressed again.
                next.IsInteractive = false;
            }

            SystemDataMgr.Instance.DespairMgr.Clear();
            StopAllCoroutines();
        }

        public override void OnCancel()
        {
            SystemDataMgr.Instance.DespairMgr.Clear();
            StopAllCoroutines();
            base.OnCancel();
        }
        /// <summary>
        /// With remainTime 10 the label shows 9 at once and counts down to 1 a second apart. The
        /// step that reaches 0 writes the name-table string for the same key and calls OnOK.
        /// </summary>
        IEnumerator AutoRetry()
        {
            string format = Util.LocalizedContentsString("NEXTSTEPTIMERFORDESPAIR");

            while (true)
            {
                remainTime -= 1;

                if (remainTime > 0)
                {
                    retryTimer.Text = string.Format(format, remainTime);
                }
                else
                {
                    retryTimer.Text = Util.LocalizedNameString("NEXTSTEPTIMERFORDESPAIR");
                    this.OnOK();
                    break;
                }

                yield return new WaitForSeconds(1);
            }
        }
        #endregion
    }
}
