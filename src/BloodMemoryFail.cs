/*
 * Result popup for a failed blood memory run. FadeIn clears the player HUD, plays clearTween and a
 * failure particle, and holds back the base fade-in until EndTween is called.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
    public class BloodMemoryFail : Popup
    {
        public dfLabel fail;
        public dfTweenGroup clearTween;

        private string resource = string.Empty;

        protected override void FadeIn()
        {
            if (PlayerHUD.Instance != null)
            {
                PlayerHUD.Instance.ClearHUD();
            }

            clearTween.Play();
            Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
        }

        public override void SetData<T>(T data)
        {

        }

        protected override void SetPopupContents()
        {
            fail.IsVisible = false;
            base.SetPopupContents();
        }

        public override void OnOK()
        {
            // OK goes through the same cancel path, so both buttons end the popup the same way.
            OnCancel();
        }

        public void EndTween()
        {
            base.FadeIn();
        }

        void OnDestroy()
        {
            ResourcesMgr.UnLoadResource(resource);
        }
    }
}
