/*
 * Shows the plunder failure result. FadeIn clears the HUD and plays the fail tween and particle,
 * and StartPopup reveals the reward panel and enables input and the button through EndTween. OK is
 * routed to OnCancel.
 */
namespace Ire {
	using UnityEngine;
	
	public class PlunderFail : Popup {
		public dfLabel fail;
		public dfPanel reward;
		public dfButton button;

		public dfTweenGroup failTween;

		protected override void FadeIn() {
			if(PlayerHUD.Instance != null) {
				PlayerHUD.Instance.ClearHUD();
			}

			failTween.Play();
			Util.PlayParticle("Particle/UI/UI_Mission_Fail_01");
		}

		/// <summary>
		/// Ignores its data; nothing on this popup depends on it.
		/// </summary>
		public override void SetData<T>(T data) {
			
		}

		protected override void SetPopupContents() {
			fail.IsVisible = false;
		}

		public void StartFade() {
			base.FadeIn();
		}

		protected override void StartPopup() {
			reward.IsVisible = true;
			EndTween();

			Fade = null;
		}

		public void EndTween() {
			panel.IsInteractive = true;
			button.IsVisible = true;
		}

		public override void OnOK() {
			OnCancel();
		}
	}
}
