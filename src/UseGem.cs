/*
 * Confirms a purchase by filling a name, a description and the buy button text. During the camp
 * tutorial it keeps the tutorial overlay on the buy button and advances the overlay when the
 * player confirms.
 */
using UnityEngine;

namespace Ire
{
    public class UseGem : Popup
    {
        public dfButton buy_btn;

        /// <summary>
        /// Needs at least three strings: [0] goes to labels named Name, [1] to Contents and [2] to
        /// the buy button.
        /// </summary>
        public override void SetData(params string[] data)
        {
            dfLabel[] labels = GetComponentsInChildren<dfLabel>();
            int count = labels.Length;
            for(int i = 0; i < count; i++)
            {
                dfLabel label = labels[i];
                string name = label.name;
                switch(name)
                {
                    case "Name":
                        label.Text = data[0];
                        break;
                    case "Contents":
                        label.Text = data[1];
                        break;
                }
            }
            buy_btn.Text = data[2];

            if(CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.PlayTutorialOverlay(buy_btn);
            }
        }

        protected override void StartPopup()
        {
            // The overlay is repositioned before the base start and before the base fade-in.
            if(CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.FixTutorialOverlayPos(buy_btn);
            }

            base.StartPopup();
        }

        protected override void FadeIn()
        {
            if(CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.FixTutorialOverlayPos(buy_btn);
            }

            base.FadeIn();
        }

        public override void OnOK()
        {
            if(CampMgr.Instance.IsTutorial)
            {
                // The tutorial advances before the base OK runs.
                CampMgr.Instance.NextTutorialOverlay();
            }

            base.OnOK();
        }
    }
}
