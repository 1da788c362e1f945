/*
 * Shows the dungeon failure screen and closes it by itself after a countdown. FadeIn plays the
 * fail tween and particle and leaves the base fade to StartFade. SetPopupContents seeds the timer
 * and its localized format. StartPopup starts CheckTime, which calls OnCancel at zero. OnOK also
 * routes to OnCancel, which stops the countdown before closing.
 */
using UnityEngine;
using System.Collections;
using BMNet;
using System.Collections.Generic;

namespace Ire
{
    public class DungeonFail : Popup
    {
        #region View Member
        private float remainTime;
        #endregion

        #region Unity Member
        public dfLabel timer;
        public dfLabel fail;

        public dfTweenGroup failTween;
        #endregion

        #region Popup Methods
        
        private string format = string.Empty;

        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }

            failTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
        }
        
        /// <summary>
        /// popup panel 내용 셋팅
        /// </summary>
        protected override void SetPopupContents()
        {
            remainTime = popupData.duration;
            format = Util.LocalizedContentsString("EndGameTimer");
            timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
            fail.IsVisible = false;
        }

        /// <summary>
        /// With duration 5 the label shows 4 at once, then 3 to 1 a second apart. The step that
        /// reaches 0 writes the name-table string for the same key and closes the popup.
        /// </summary>
        private IEnumerator CheckTime()
        {
            do
            {
                remainTime -= 1;

                if (remainTime > 0) 
                {
                    timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
                    yield return new WaitForSeconds(1);

                    continue;
                }
                else
                {
                    timer.Text = Util.LocalizedNameString("EndGameTimer");
                    OnCancel();
                    break;
                }
            }
            while (true);
        }
        public void StartFade()
        {
            base.FadeIn();
        }

        protected override void StartPopup()
        {
            StartCoroutine(CheckTime());
            panel.IsInteractive = true;
            Fade = null;
        }
        
        public override void OnOK()
        {
            OnCancel();
        }

        public override void OnCancel()
        {
            // Stopping first keeps CheckTime from calling OnCancel a second time.
            StopAllCoroutines();
            base.OnCancel();
        }
        #endregion

    }
}
