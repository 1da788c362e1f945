/*
 * Result popup for a successful blood memory run. SetData fills the rank, play time and gold
 * labels from a Res_SuccessBloodmemory. SetPopupContents hides the clear label, the reward panel
 * and the button. FadeIn clears the HUD and plays the clear tween and particle. StartFade runs the
 * base fade. StartPopup reveals the reward panel and replays its tween. EndTween finally makes the
 * panel interactive and shows the button.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class BloodMemorySuccess : Popup
    {
        public dfLabel rank;
        public dfLabel time;
        public dfLabel gold;
        public dfLabel goldStr;
        public dfLabel clear;
        public dfPanel reward;
        public dfButton button;
        public dfTweenGroup clearTween;
        public dfTweenGroup rewardTween;

        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }

            clearTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
        }

        /// <summary>
        /// True when a mouse button is released this frame or any touch began this frame; otherwise
        /// false.
        /// </summary>
        private bool CheckInput()
        {
            if (Input.GetKeyUp(KeyCode.Mouse0) || Input.GetKeyUp(KeyCode.Mouse1)) return true;

            var touches = Input.touches;
            for (int i = 0, length = touches.Length; i < length; i++)
            {
                var touch = Input.touches[i];
                if (touch.phase == TouchPhase.Began)
                    return true;
            }

            return false;
        }

        public override void SetData<T>(T data)
        {
            var manager = Util.GetGameManager();
            // The cast uses as, so data of any other type gives null, and reading rank on the next
            // line would then throw.
            Res_SuccessBloodmemory successData = data as Res_SuccessBloodmemory;

            // Rank 0 means the ranking is still being worked out. Ranks up to 50 are formatted
            // into the ranking text, so rank 7 shows as position 7. Any higher rank, such as 51,
            // shows the out-of-ranking text.
            if (successData.rank == 0)
            {
                rank.Text = Util.LocalizedNameString("CACULATINGBLOODMEMORYRANK");
            }
            else if (successData.rank <= 50)
            {
                rank.Text = string.Format(Util.LocalizedNameString("BLOODMEMORYRANKING"), successData.rank);
            }
            else
            {
                rank.Text = Util.LocalizedNameString("RANKOUT");
            }

            time.Text = Util.ConvertDetailTimeString(manager.PlayTime);

            // With no gold earned, both the amount and its caption are blanked and hidden rather
            // than showing +0.
            if (successData.get_gold > 0)
            {
                gold.Text = Util.AppendString('+', Util.ConvertNumberForm(successData.get_gold));
            }
            else
            {
                goldStr.Text = gold.Text = string.Empty;
                goldStr.IsVisible = gold.IsVisible = false;
            }
        }

        /// <summary>
        /// Unlike BloodMemoryFail, base.SetPopupContents is not called here.
        /// </summary>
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
            // Fade is cleared once the popup starts, the same step CrackFail takes.
            Fade = null;
        }

        public void StartFade()
        {
            base.FadeIn();
        }

        /// <summary>
        /// Only here does the panel become interactive and the button become visible.
        /// </summary>
        public void EndTween()
        {
            panel.IsInteractive = true;
            button.IsVisible = true;
        }

        public override void OnOK()
        {
            OnCancel();
        }

        public void PlayRankParticle()
        {
            Util.PlayParticle("Particle/UI/UI_Mission_Grade_01", rank.CachedTransform);
        }
    }
}
