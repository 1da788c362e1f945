/*
 * Between-round screen for a friendship PvP match. Both SetData overloads ignore their argument
 * and show the players' names and current scores from the game manager. StartPopup clears the HUD,
 * plays the clear particle and tween, and reveals the hidden labels. The countdown to OnOK begins
 * only when StartTime is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    public class PvPRoundEnd : Popup
    {
        public dfLabel myName;
        public dfLabel myScore;
        public dfLabel enemyName;
        public dfLabel enemyScore;

        public dfLabel timer;

        public dfTweenGroup clearTween;

        /// <summary>
        /// Countdown seconds, starting at 5 and not reset by any method here.
        /// </summary>
        private int sec = 5;

        protected override void SetPopupContents()
        {
            myName.IsVisible = false;
            myScore.IsVisible = false;
            enemyName.IsVisible = false;
            enemyScore.IsVisible = false;
            timer.IsVisible = false;
        }

        public override void SetData<T>(T data)
        {
            FriendShipMatchMgr matcher = Util.GetGameManager() as FriendShipMatchMgr;

            myName.Text = Player.Instance.Name;
            myScore.Text = matcher.GetMyScore().ToString();
            enemyName.Text = matcher.GetOtherName();
            enemyScore.Text = matcher.GetOtherScore().ToString();
        }

        public override void SetData(params string[] data)
        {
            FriendShipMatchMgr matcher = Util.GetGameManager() as FriendShipMatchMgr;

            myName.Text = Player.Instance.Name;
            myScore.Text = matcher.GetMyScore().ToString();
            enemyName.Text = matcher.GetOtherName();
            enemyScore.Text = matcher.GetOtherScore().ToString();
        }

        /// <summary>
        /// Fade is cleared here because this runs from OnFadeIn; base.StartPopup then enables input
        /// and may schedule a timed fade-out.
        /// </summary>
        protected override void StartPopup()
        {
            Fade = null;

            if (PlayerHUD.Instance != null)
                PlayerHUD.Instance.ClearHUD();

            Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
            clearTween.Play();
            myName.IsVisible = true;
            myScore.IsVisible = true;
            enemyName.IsVisible = true;
            enemyScore.IsVisible = true;
            timer.IsVisible = true;

            base.StartPopup();
        }

        /// <summary>
        /// StartPopup does not start the countdown, so this must be called separately.
        /// </summary>
        public void StartTime()
        {
            StartCoroutine(CheckTime());
        }

        IEnumerator CheckTime()
        {
            string format = Util.LocalizedContentsString("NEXTROUNDTIMER");
            // Shows 5 down to 1 one second apart, then calls OnOK about five seconds after
            // StartTime.
            while (sec > 0)
            {
                timer.Text = string.Format(format, sec);
                yield return new WaitForSeconds(1f);

                sec--;
            }

            OnOK();
        }

        protected override void KeyUpdate()
        {
        }

        /// <summary>
        /// Only fades are advanced here, so keys are never read.
        /// </summary>
        protected override void Update()
        {
            if (Fade != null)
            {
                Fade();
            }
        }
    }
}
