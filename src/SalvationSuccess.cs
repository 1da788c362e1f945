/*
 * Runs the popup shown after a won salvation run, following the same flow as SalvationFail with an
 * added experience stage. SetData reads a Res_SuccessSalvation to set the retry price, the player
 * summary, the experience bar's start and tween target, the level package label and the three
 * opponent slots, and it decides auto retry. StartPopup shows the reward panel with a claw
 * particle. LevelUp either plays the level-up effect and waits for HideLevel, or goes straight to
 * EndTween. That leads through EndReward to ViewList, and EndViewList may start the AutoRetry
 * countdown, which ends in Salvation and the bone-checked OnOK.
 */
using BMNet;
using System.Collections;
using UnityEngine;

namespace Ire
{
    public class SalvationSuccess : Popup
    {
        public dfSprite profile;
        public dfLabel nickname;
        public dfLabel exp;
        public dfProgressBar expValue;
        public dfLabel expPercent;
        public dfLabel level;
        public dfLabel faith;
        public dfControl bloodyDay;
        public dfControl claw;
        public dfLabel clear;
        public dfPanel reward;
        public dfPanel list;
        public dfPanel corrupt1;
        public dfPanel corrupt2;
        public dfPanel corrupt3;
        public dfLabel levelPackage;
        public dfLabel seasonEnd;
        public dfLabel retryTimer;
        public dfTweenFloat expTween;
        public dfTweenVector3 levelTween;
        public dfTweenGroup clearTween;
        public dfTweenGroup rewardTween;
        public dfTweenGroup listTween;

        /// <summary>
        /// Set by EndTween; it gates EndReward and the skip keys in KeyUpdate.
        /// </summary>
        private bool end_reward;
        /// <summary>
        /// Copied from Player.IsLevelUp in SetData. LevelUp clears it after playing the effect
        /// once.
        /// </summary>
        private bool is_levelup;
        private bool is_seasonEnd;
        private int price;
        /// <summary>
        /// True only with auto play on and time left on the type 101 buff. It gates the EndReward
        /// timer and the countdown.
        /// </summary>
        private bool auto_retry;
        /// <summary>
        /// First playable opponent in slot order outside season end; this is the auto retry target.
        /// </summary>
        private SalvationData next;
        /// <summary>
        /// Starts at 10, and the countdown fires when it reaches 0.
        /// </summary>
        int remainTime = 10;

        /// <summary>
        /// Replaces the base fade-in with the clear tween and the clear particle. StartFade reaches
        /// the base version.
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

        protected override void SetPopupContents()
        {
            // The claw also stays hidden until StartPopup.
            retryTimer.IsVisible =
            claw.IsVisible = 
            clear.IsVisible =
            reward.IsVisible =
            list.IsVisible = false;
        }

        public override void SetData<T>(T data)
        {
            var smgr = Util.GetGameManager() as SalvationMgr;
            
            var p = data as Res_SuccessSalvation;

            // Same tiers as the failure popup. For example, rank 8 costs 5 and rank 120 costs 1.
            price = 0;
            if(p.my_rank <= 0 || p.my_rank > 100)
            {
                price = 1;
            }
            else if(p.my_rank > 50)
            {
                price = 3;
            }
            else if(p.my_rank > 10)
            {
                price = 4;
            }
            else
            {
                price = 5;
            }
            smgr.price = price;

            bloodyDay.IsVisible = p.isbloodyDay;
            
            profile.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(p.item_index).IconName;
            nickname.Text = p.character_name;
            if(p.reward_exp > 0)
            {
                exp.Text = Util.AppendString('+', Util.ConvertNumberForm(p.get_exp));
            }
            else
            {
                exp.Text = Util.AppendString('+', Util.ConvertNumberForm(p.get_exp));
            }
            // With a bonus, the label reads "+get_fame (+reward_fame)". Without one, it shows only
            // get_fame.
            if(p.reward_fame > 0)
            {
                faith.Text = Util.AppendString('+', Util.ConvertNumberForm(p.get_fame), " (+", Util.ConvertNumberForm(p.reward_fame), ')');
            }
            else
            {
                faith.Text = Util.AppendString('+', Util.ConvertNumberForm(p.get_fame));
            }

            // Experience before this run: both gains are subtracted from the current total.
            // FindByExp returns the level row that contains it.
            long before_exp = Player.Instance.EXP - p.get_exp - p.reward_exp;
            SDataPlayer from_data = SystemDataMgr.Instance.PlayerMgr.FindByExp(before_exp);
            expValue.MinValue = 0;
            // End_Exp counts as inclusive, so +1 gives the level's width. Example: EXP 1500,
            // get_exp 300 and reward_exp 0 give before_exp 1200. With Start_Exp 1000 and End_Exp
            // 1999 the bar max is 1000 and it starts at 200.
            expValue.MaxValue = from_data.End_Exp + 1 - from_data.Start_Exp;
            expValue.Value = before_exp - from_data.Start_Exp;
            expTween.StartValue = before_exp - from_data.Start_Exp;
            level.Text = Player.Instance.Level.ToString();
            is_levelup = Player.Instance.IsLevelUp;
            // A level-up tweens the bar to its max (1000 in the example). Otherwise it tweens to
            // EXP minus Start_Exp (500). The package label needs both a level-up and a nonzero
            // shop_index.
            if(is_levelup)
            {
                levelPackage.IsVisible = p.shop_index != 0;
                expTween.EndValue = from_data.End_Exp + 1 - from_data.Start_Exp;
            }
            else
            {
                levelPackage.IsVisible = false;
                expTween.EndValue = Player.Instance.EXP - from_data.Start_Exp;
            }

            // Stored now and shown only with the list in ViewList.
            is_seasonEnd = p.issalvationsseasonend;
            seasonEnd.IsVisible = false;

            int i;
            SalvationData corrupt;
            dfControl control;
            TweenBinding binding;
            int len, k;
            string format;
            // Slot i takes salvation_data[i] if it exists. Missing entries leave slots empty, and
            // entries past the third are not shown.
            for(i = 0; i < 3; i++)
            {
                corrupt = null;
                if(p.salvation_data.Count > i)
                {
                    corrupt = p.salvation_data[i];
                }

                control = null;
                if(i == 0)
                {
                    control = corrupt1;
                }
                else if(i == 1)
                {
                    control = corrupt2;
                }
                else if(i == 2)
                {
                    control = corrupt3;
                }
                else
                {
                    break;
                }

                if(corrupt != null)
                {
                    control.IsVisible = true;
                }
                else
                {
                    // Empty slot: the binding's inits and starts are initialized and set to null,
                    // and the panel is hidden with signal events off.
                    binding = control.GetComponent<TweenBinding>();
                    binding.inits.Initialize();
                    binding.inits = null;
                    binding.starts.Initialize();
                    binding.starts = null;
                    control.IsVisible = false;
                    control.AllowSignalEvents = false;
                    continue;
                }

                int count = control.Controls.Count;
                int j;
                dfControl c;
                string name;
                dfLabel label;
                dfSprite sprite;
                SDataItem sdataItem;
                ButtonDataBinding button;
                dfLabel stone;
                // Children are matched by name. Unmatched children keep their current state.
                for(j = 0; j < count; j++)
                {
                    c = control.Controls[j];
                    name = c.name;
                    switch(name)
                    {
                        case "Name":
                            label = c as dfLabel;
                            label.Text = corrupt.character_name;
                            break;
                        case "Profile":
                            sprite = c as dfSprite;
                            sdataItem = SystemDataMgr.Instance.ItemMgr.Find(corrupt.head_item_index);
                            sprite.SpriteName = sdataItem.IconName;
                            break;
                        case "Reward":
                            label = c as dfLabel;
                            label.Text = Util.AppendString(Util.LocalizedNameString("SALVATION"), ' ', corrupt.win_point);
                            break;
                        case "Message":
                            c.IsVisible = false;
                            break;
                        case "Start":
                            // Start shows only for unplayed opponents and calls Salvation with the
                            // opponent. Its price turns gold when bones cover it and red when they
                            // do not.
                            if(!corrupt.isplay)
                            {
                                c.IsVisible = true;
                                button = c.GetComponent<ButtonDataBinding>();
                                button.data = corrupt;
                                button.click_binding = new System.Action<object>(this.Salvation<object>);
                                stone = c.Controls[0] as dfLabel;
                                stone.Text = Util.AppendString(Util.SpriteMarkup("Icon_Bone"), Util.ConvertNumberForm(price));
                                if(Player.Instance.Bone >= price)
                                {
                                    stone.Color = new Color32(255, 194, 29, 255);
                                }
                                else
                                {
                                    stone.Color = Color.red;
                                }

                                // At season end the button is inert and is never picked as next.
                                if(p.issalvationsseasonend)
                                {
                                    c.IsInteractive = false;
                                }
                                else
                                {
                                    c.IsInteractive = true;
                                    // The first playable slot wins. If slots 2 and 3 qualify, next
                                    // is slot 2's opponent.
                                    if(next == null)
                                    {
                                        next = corrupt;
                                    }
                                }
                            }
                            else
                            {
                                c.IsVisible = false;
                            }
                            break;
                        case "Success":
                            if(corrupt.iswin)
                            {
                                c.IsVisible = true;
                            }
                            else
                            {
                                c.IsVisible = false;
                            }
                            break;
                        case "Fail":
                            // Fail shows only for an opponent that was played and lost.
                            if(!corrupt.isplay)
                            {
                                c.IsVisible = false;
                            }
                            else if(corrupt.iswin)
                            {
                                c.IsVisible = false;
                            }
                            else
                            {
                                c.IsVisible = true;
                            }
                            break;
                    }
                }
            }

            // Only the first type 101 buff counts. An expired buff clears game_data.eco. Without
            // auto play, auto_retry is always false.
            if(smgr.Auto_Play)
            {
                len = Player.Instance.Buff.Count;
                for(k = 0; k < len; k++)
                {
                    if(Player.Instance.Buff[k].type == 101)
                    {
                        if(Player.Instance.Buff[k].remain_sec > 0)
                        {
                            auto_retry = true;
                        }
                        else
                        {
                            GameMgr.game_data.eco = false;
                            auto_retry = false;
                        }
                        break;
                    }
                }
            }
            else
            {
                len = Player.Instance.Buff.Count;
                for(k = 0; k < len; k++)
                {
                    if(Player.Instance.Buff[k].type == 101)
                    {
                        if(Player.Instance.Buff[k].remain_sec <= 0)
                        {
                            GameMgr.game_data.eco = false;
                        }
                        break;
                    }
                }
                auto_retry = false;
            }

            // Prefills the hidden timer with the starting count.
            if(auto_retry)
            {
                format = Util.LocalizedContentsString("AutoRetryTimer");
                retryTimer.Text = string.Format(format, remainTime);
            }
        }

        protected override void StartPopup()
        {
            reward.IsVisible = true;
            rewardTween.Play();
            // The particle plays at the claw's transform. Clearing Fade below switches Update to
            // key polling.
            Util.PlayParticle("Particle/UI/UI_claw_01", claw.CachedTransform);
            claw.IsVisible = true;
            Fade = null;
        }

        public void StartFade()
        {
            base.FadeIn();
        }

        /// <summary>
        /// After a level-up, the first call plays the particle and level tween, clears is_levelup
        /// and schedules HideLevel in 2 seconds. Without a level-up it ends the reward stage at
        /// once. Either way, the bar then switches to a 0–1 scale: a NormalizedEXP of 0.347 shows
        /// 34%.
        /// </summary>
        public void LevelUp()
        {
            if(is_levelup)
            {
                is_levelup = false;
                Util.PlayParticle("Particle/UI/UI_Levelup_01");
                levelTween.Play();

                Invoke("HideLevel", 2f);
            }
            else
            {
                EndTween();
            }

            float exp_value = Player.Instance.NormalizedEXP;
            expValue.MinValue = 0;
            expValue.MaxValue = 1;
            expValue.Value = exp_value;
            expPercent.Text = Util.AppendString(Mathf.FloorToInt(exp_value * 100), '%');
        }

        void HideLevel()
        {
            // Replays the level tween from full scale to (0, 1, 0), collapsing it on the X axis,
            // then ends the reward stage.
            levelTween.StartValue = Vector3.one;
            levelTween.EndValue = new Vector3(0, 1, 0);
            levelTween.Reset();
            levelTween.Play();
            
            EndTween();
        }

        void EndTween()
        {
            // With auto retry on, the list opens 2 seconds after this.
            end_reward = true;
            if(auto_retry)
            {
                Invoke("EndReward", 2f);
            }
        }

        public void EndReward()
        {
            // Cancels a pending scheduled call so ViewList is not reached twice.
            CancelInvoke("EndReward");

            if(end_reward)
            {
                ViewList();
            }
        }

        public void ViewList()
        {
            seasonEnd.IsVisible = is_seasonEnd;
            reward.IsVisible = false;
            list.IsVisible = true;
            listTween.Play();
        }

        public void EndViewList()
        {
            // Only the first call while the panel is non-interactive enables input and may start
            // the countdown.
            if(!panel.IsInteractive)
            {
                panel.IsInteractive = true;
                if(next != null && auto_retry)
                {
                    StartCoroutine(AutoRetry());
                }
            }
        }

        public void PlayTweenExpValue()
        {
            // Percentages come from the tween ends over the bar max. With 200, 500 and max 1000,
            // the label counts from 20% to 50% in half a second.
            StartCoroutine(IncreaseNumber(expPercent, expTween.StartValue / expValue.MaxValue * 100, expTween.EndValue / expValue.MaxValue * 100, 0.5f));
        }

        IEnumerator IncreaseNumber(dfLabel label, float start, float end, float duration)
        {
            // Each frame adds the range times deltaTime over duration, so the count takes about
            // duration seconds. When start is not below end the loop is skipped, and the label
            // always ends on floor(end).
            float v = (end - start);
            while(start < end)
            {
                label.Text = Util.AppendString(Mathf.FloorToInt(start), '%');
                yield return new WaitForEndOfFrame();
                start = start + (v * (Time.deltaTime / duration));
            }
            label.Text = Util.AppendString(Mathf.FloorToInt(end), '%');
        }

        public override void OnOK()
        {
            // Retries only when bones cover price; otherwise it shows the shortage toast.
            if(Player.Instance.Bone >= price)
            {
                base.OnOK();
            }
            else
            {
                PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
            }
        }

        public void Salvation<T>(T data)
        {
            var smgr = Util.GetGameManager() as SalvationMgr;
            // Non-SalvationData input sets the target to null via 'as'.
            smgr.target = data as SalvationData;

            OnOK();
        }

        /// <summary>
        /// While interactive, the second button cancels. Before that, once the reward stage is
        /// done, either button skips to the list.
        /// </summary>
        protected override void KeyUpdate()
        {
            if(panel.IsInteractive)
            {
                if(Input.GetKeyUp(KeyCode.JoystickButton1))
                {
                    OnCancel();
                }
            }
            else if(reward.IsVisible && end_reward)
            {
                if(Input.GetKeyUp(KeyCode.JoystickButton0) || Input.GetKeyUp(KeyCode.JoystickButton1))
                {
                    ViewList();
                }
            }
        }

        protected override void Update()
        {
            // Runs Fade until StartPopup clears it, then polls keys.
            if(Fade != null)
            {
                Fade();
            }
            else if(panel != null)
            {
                KeyUpdate();
            }
        }

        IEnumerator AutoRetry()
        {
            retryTimer.IsVisible = true;
            string format = Util.LocalizedContentsString("AutoRetryTimer");

            while(true)
            {
                // Decremented before display, so the label shows 9 at once. At 0 it calls
                // Salvation(next).
                remainTime--;

                if(remainTime > 0)
                {
                    retryTimer.Text = string.Format(format, remainTime);
                }
                else
                {
                    retryTimer.Text = Util.LocalizedNameString("AutoRetryTimer");

                    Salvation(next);
                    break;
                }

                yield return new WaitForSeconds(1f);
            }
        }
    }
}
