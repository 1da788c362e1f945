/*
 * Waiting popup with a 60-second countdown. It clears the HUD before fading in and shows the
 * countdown in its first label using a format string passed to SetData. When time runs out it
 * calls OnOK, reporting true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    public class PvPWaitPopup : Popup
    {
        private dfLabel label;

        private string local = string.Empty;
        private int sec = 60;

        /// <summary>
        /// base.StartPopup is not called, so no duration-based fade-out is scheduled; Cancel and
        /// key input do nothing.
        /// </summary>
        protected override void StartPopup()
        {
            receive = true;
            Fade = null;

            panel.IsInteractive = true;

            StartCoroutine(CheckTime());
        }

        protected override void SetPopupContents()
        {
            label = GetComponentInChildren<dfLabel>();

            base.SetPopupContents();
        }

        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
                PlayerHUD.Instance.ClearHUD();

            base.FadeIn();
        }

        public override void SetData(params string[] data)
        {
            local = data[0].ToString();
            label.Text = string.Format(local, sec);
        }

        public override void OnCancel()
        {
        }

        IEnumerator CheckTime()
        {
            while (sec > 0)
            {
                label.Text = string.Format(local, sec);
                yield return new WaitForSeconds(1f);

                sec--;
            }

            OnOK();
        }

        protected override void KeyUpdate()
        {
        }
    }
}
