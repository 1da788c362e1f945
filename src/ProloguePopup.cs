/*
 * Prologue popup that clears the HUD before fading in, reports true when it closes and shows
 * data[0] in its first label; it ignores OK and Cancel, so closing comes from the timed fade-out
 * or a direct close.
 */
using UnityEngine;

namespace Ire
{
    public class ProloguePopup : Popup
    {
        protected override void StartPopup()
        {
            receive = true;
            base.StartPopup();
        }

        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
                PlayerHUD.Instance.ClearHUD();

            base.FadeIn();
        }

        public override void SetData(params string[] data)
        {
            dfLabel contents = GetComponentInChildren<dfLabel>();
            contents.Text = data[0].ToString();            
        }

        public override void OnOK()
        {
        }

        public override void OnCancel()
        {
        }
    }
}
