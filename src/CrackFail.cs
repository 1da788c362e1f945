/*
 * Failure popup for a crack run with a countdown. SetPopupContents loads the duration and shows
 * it. StartPopup starts a once-per-second coroutine that calls OnCancel when the count reaches
 * zero. OK tries to retry the quest through the server, and the base OK path runs only after the
 * new quest response has been stored in GameMgr.response.
 */
using UnityEngine;
using System;
using System.Collections;
using BMNet;
using System.Collections.Generic;
using System.Linq;

namespace Ire
{
    public class CrackFail : Popup
    {
        private string format = string.Empty;
        private float remainTime;
        public dfLabel timer;
        public dfLabel fail;
        public dfTweenGroup failTween;

        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }

            failTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
        }

        protected override void SetPopupContents()
        {
            // The countdown starts from popupData.duration seconds and is shown rounded.
            remainTime = popupData.duration;
            format = Util.LocalizedContentsString("EndGameTimer");
            timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
            fail.IsVisible = false;
        }

        /// <summary>
        /// The count is decremented before the first wait. With a duration of 5, the label jumps to
        /// 4 as soon as the popup starts, and OnCancel fires about 4 seconds later when the count
        /// reaches 0.
        /// </summary>
        IEnumerator CheckTime()
        {
            while (true)
            {
                remainTime--;
                if (remainTime > 0)
                {
                    timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
                }
                else
                {
                    timer.Text = Util.LocalizedNameString("EndGameTimer");
                    OnCancel();
                    break;
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        public void StartFade()
        {
            base.FadeIn();
        }

        /// <summary>
        /// The coroutine is started here and not in SetPopupContents, so the countdown begins only
        /// once the popup has started.
        /// </summary>
        protected override void StartPopup()
        {
            StartCoroutine(CheckTime());
            panel.IsInteractive = true;
            Fade = null;
        }

        public override void OnOK()
        {
            // Only adventure and colosseum PvP quests are retried. For any other quest type OK
            // does nothing.
            if (GameMgr.game_data.QuestType == QuestType.ADVANTURE ||
                GameMgr.game_data.QuestType == QuestType.COLOSSEUM_PVP)
            {
                // A full inventory stops the retry with a toast before any request is sent.
                if (Ire.Player.Instance.InvenMgr.IsMax)
                {
                    PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
                    return;
                }

                WebController.Instance.CreateQuest(GameMgr.game_data.Index, (byte)GameMgr.game_data.QuestLevel, OnRetryQuest);
            }
        }

        private void OnRetryQuest<T>(T data)
        {
            // The response is stored before base.OnOK, so whatever base.OnOK goes on to do can
            // already read the new quest.
            GameMgr.response = data as Res_CreateQuest;
            base.OnOK();
        }
    }
}
