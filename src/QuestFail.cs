/*
 * Quest-failure popup with a countdown that either retries automatically or ends the game. Its
 * FadeIn only clears the HUD and plays the failure tween and particle. The actual fade starts when
 * StartFade is called, and StartPopup then starts the countdown. At zero the countdown calls OnOK
 * in auto-play mode and OnCancel otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    public class QuestFail : Popup
    {
        /// <summary>
        /// Seconds left, taken from popupData.duration.
        /// </summary>
        float remainTime = 0f;

        public dfLabel timer;

        public dfButton retry;
        public dfLabel retryTimer;
        public dfLabel fail;

        public dfTweenGroup failTween;
        /// <summary>
        /// Auto-play flag read from the game manager in SetPopupContents; it picks the label, the
        /// format and the end action.
        /// </summary>
        private bool auto_retry;

        private string format = string.Empty;

        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
                PlayerHUD.Instance.ClearHUD();

            failTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
        }

        protected override void SetPopupContents()
        {
            GameMgr gameMgr = Util.GetGameManager();
            auto_retry = gameMgr.Auto_Play;

            remainTime = popupData.duration;
            if (auto_retry)
            {
                format = Util.LocalizedContentsString("AutoRetryTimer");
                retryTimer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
                timer.IsVisible = false;
            }
            else
            {
                format = Util.LocalizedContentsString("EndGameTimer");
                timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
                retryTimer.IsVisible = false;
                // For the first buff whose type is 101, a remaining time of 0 or less clears
                // game_data.eco.
                for (int b = 0; b < Player.Instance.Buff.Count; b++)
                {
                    if (Player.Instance.Buff[b].type == 101)
                    {
                        if (Player.Instance.Buff[b].remain_sec <= 0)
                            GameMgr.game_data.eco = false;
                        break;
                    }
                }
            }
            fail.IsVisible = false;

        }

        IEnumerator CheckTime()
        {
            while (true)
            {
                // The value is decremented before it is shown. With duration 5, the label reads 5
                // at setup, then 4, 3, 2, 1 one second apart, and the end action runs about four
                // seconds after the start.
                remainTime--;
                if (remainTime > 0)
                {
                    if (auto_retry)
                        retryTimer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
                    else
                        timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
                }
                else
                {
                    // At zero the label switches to the localized name text for the same key.
                    if (auto_retry)
                        retryTimer.Text = Util.LocalizedNameString("AutoRetryTimer");
                    else
                        timer.Text = Util.LocalizedNameString("EndGameTimer");

                    if (auto_retry)
                    {
                        OnOK();
                    }
                    else
                    {
                        OnCancel();
                    }
                    yield break;                 
                }
                yield return new WaitForSeconds(1f);
            }

        }

        /// <summary>
        /// Performs the real fade-in, since the FadeIn override never sets Fade.
        /// </summary>
        public void StartFade()
        {
            base.FadeIn();
        }

        /// <summary>
        /// base.StartPopup is skipped, so there is no tutorial overlay and no duration-based
        /// fade-out; the countdown is the only timer.
        /// </summary>
        protected override void StartPopup()
        {
            StartCoroutine(CheckTime());

            panel.IsInteractive = true;
            Fade = null;
        }

        public override void OnOK()
        {
            // OK acts only for normal and event quests; for any other quest type it does nothing
            // and the countdown keeps running.
            if (GameMgr.game_data.QuestType == BMNet.QuestType.normal || GameMgr.game_data.QuestType == BMNet.QuestType.event_quest)
            {
                // With a full inventory, a toast is shown and the popup stays open, but the
                // countdown still stops.
                if (Player.Instance.InvenMgr.IsMax)
                {
                    PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
                }
                else
                {
                    retry.IsInteractive = false;
                    base.OnOK();
                }
                StopAllCoroutines();
            }
        }

        public override void OnCancel()
        {
            // The countdown stops before the popup closes with receive false.
            StopAllCoroutines();
            base.OnCancel();
        }
    }
}
