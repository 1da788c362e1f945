/*
 * Runs the popup shown after a failed salvation run. SetPopupContents hides the retry timer, the
 * clear label and both panels. SetData reads a Res_FailSalvation to set the retry price, the
 * player summary and up to three opponent slots, and decides whether auto retry applies.
 * StartPopup shows the reward panel, and EndTween, EndReward and ViewList then move on to the
 * opponent list. EndViewList enables input and may start the AutoRetry countdown. Every retry, by
 * button or by countdown, goes through Salvation, which stores the chosen opponent on the
 * SalvationMgr and then passes OnOK's bone check.
 */
using BMNet;
using System.Collections;
using UnityEngine;

namespace Ire
{
    public class SalvationFail : Popup
    {
        public dfSprite profile;
        public dfLabel nickname;
        public dfLabel faith;
        public dfControl bloodyDay;
        public dfLabel clear;
        public dfPanel reward;
        public dfPanel list;
        public dfPanel corrupt1;
        public dfPanel corrupt2;
        public dfPanel corrupt3;
        public dfLabel seasonEnd;
        public dfLabel retryTimer;
        public dfTweenGroup clearTween;
        public dfTweenGroup rewardTween;
        public dfTweenGroup listTween;

        /// <summary>
        /// Set by EndTween when the reward stage is done. EndReward and the skip keys in KeyUpdate
        /// act only once it is true.
        /// </summary>
        private bool end_reward;
        private bool is_seasonEnd;
        /// <summary>
        /// Bone cost of one retry, set from the player's rank in SetData, copied to
        /// SalvationMgr.price and checked by OnOK.
        /// </summary>
        private int price;
        /// <summary>
        /// True only when SetData finds auto play on and the type 101 buff still has seconds left.
        /// It gates the EndReward timer and the AutoRetry countdown.
        /// </summary>
        private bool auto_retry;
        /// <summary>
        /// First opponent in slot order whose Start button is playable outside season end.
        /// AutoRetry retries against it, and EndViewList needs it to be non-null.
        /// </summary>
        private SalvationData next;
        /// <summary>
        /// SetData shows the starting 10. AutoRetry counts it down and fires when it reaches 0.
        /// </summary>
        int remainTime = 10;

        /// <summary>
        /// Replaces the base fade-in: it clears the HUD if one exists, then plays the clear tween
        /// and the fail particle. StartFade is the way to reach the base version.
        /// </summary>
        protected override void FadeIn()
        {
            if(PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }

            clearTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
        }

        protected override void SetPopupContents()
        {
            retryTimer.IsVisible =
            clear.IsVisible =
            reward.IsVisible =
            list.IsVisible = false;
        }

        public override void SetData<T>(T data)
        {
            var smgr = Util.GetGameManager() as SalvationMgr;

            var p = data as Res_FailSalvation;

            // Rank tiers are checked in order: rank at or below 0, or above 100, costs 1; 51–100
            // costs 3; 11–50 costs 4; 1–10 costs 5. For example, my_rank 37 fails the first two
            // tests and passes > 10, so price is 4.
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
            faith.Text = Util.ConvertNumberForm(p.get_fame);

            // Stored now but shown only in ViewList, so the season end label appears with the
            // list.
            is_seasonEnd = p.issalvationsseasonend;
            seasonEnd.IsVisible = false;

            int i;
            SalvationData corrupt;
            dfControl control;
            TweenBinding binding;
            int len, k;
            string format;
            // Slot i takes salvation_data[i] when the list is long enough. With fewer than three
            // entries the remaining slots stay empty, and entries past the third are never shown.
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
                    // Empty slot: the tween binding's inits and starts are initialized and set to
                    // null, then the panel is hidden with signal events off and the loop moves on.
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
                // Children are matched by GameObject name. Any child whose name is not in the
                // switch keeps its current state.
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
                            // The Start button appears only for an opponent not yet played. It
                            // carries the opponent as its data and calls Salvation on click. Its
                            // price label turns gold when the player's bones cover the price and
                            // red when they do not.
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

                                // At season end the button stays visible but cannot be pressed,
                                // and it never becomes the auto retry target.
                                if(p.issalvationsseasonend)
                                {
                                    c.IsInteractive = false;
                                }
                                else
                                {
                                    c.IsInteractive = true;
                                    // Only the first playable slot is kept. If slots 1 and 3 are
                                    // playable, next is slot 1's opponent.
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
                            // The fail mark shows only for an opponent that was played and not
                            // won.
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

            // Both branches look only at the first buff of type 101. With auto play on, auto_retry
            // follows whether that buff has time left, and stays unchanged if no such buff exists.
            // An expired buff clears game_data.eco in either branch.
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

            // Prefills the hidden timer so it reads 10 when AutoRetry makes it visible.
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
            list.IsVisible = false;
            // Clearing Fade makes Update stop running the fade and start polling keys.
            Fade = null;
        }

        public void StartFade()
        {
            base.FadeIn();
        }

        /// <summary>
        /// Marks the reward stage finished. With auto retry on, it schedules EndReward after 2
        /// seconds so the list opens without input.
        /// </summary>
        public void EndTween()
        {
            end_reward = true;
            if(auto_retry)
            {
                Invoke("EndReward", 2f);
            }
        }

        public void EndReward()
        {
            // Cancels any pending scheduled call, so a direct call made before the 2 seconds pass
            // does not cause a second ViewList.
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
            // Only the first call while the panel is non-interactive does anything. It enables
            // input and starts the countdown when there is a target and auto retry is on.
            if(!panel.IsInteractive)
            {
                panel.IsInteractive = true;
                if(next != null && auto_retry)
                {
                    StartCoroutine(AutoRetry());
                }
            }
        }

        public override void OnOK()
        {
            // Passes to base.OnOK only when the player has at least price bones. Otherwise it
            // shows the shortage toast and the popup stays open.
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
            // Read with 'as', so data that is not a SalvationData sets the target to null.
            smgr.target = data as SalvationData;

            OnOK();
        }

        /// <summary>
        /// While the panel is interactive, the second joystick button cancels. Before that, once
        /// the reward stage is finished, either button skips to the list.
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
                // Decremented before the first display, so the timer shows 9 right away, then 8
                // down to 1 a second apart. At 0 it shows the name string and calls
                // Salvation(next), which still goes through OnOK's bone check.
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
