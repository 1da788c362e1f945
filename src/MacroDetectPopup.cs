/*
 * Runs a code check: a random six-digit code is shown as digit sprites, the player types it, and
 * OK compares the typed text. Each round counts down popupData.duration seconds; a timeout or a
 * wrong entry starts a new code. After the third failed round, OnCancel reports the failure
 * through WebController and shows the final message. A correct entry empties code, so the next OK
 * closes the popup through base.OnOK.
 */
namespace Ire {
	using System.Collections;
	using UnityEngine;

	public class MacroDetectPopup : Popup {
		public dfTextureSprite npc;
		public dfControl codes;
		public dfLabel timer;
		public dfLabel msg;
		public dfButton button;
		public dfTextbox input;

		string code = string.Empty;
		/// <summary>
		/// Counts the rounds started, beginning at 1; a failure in round 1 or 2 starts another
		/// round, and a failure in round 3 ends the check.
		/// </summary>
		byte verifyCount = 1;

		private void GenerateCode() {
			// The upper bound is exclusive, so the number is 100000..999999 and always has six
			// digits, one for each of the first six children of codes; e.g. 482915 sets "No_4",
			// "No_8" and so on.
			int num = Random.Range(100000, 1000000);
			code = num.ToString();
			for(int i = 0; i < 6; i++) {
				dfSprite sprite = codes.Controls[i] as dfSprite;
				sprite.SpriteName = Util.AppendString("No_", code[i]);
			}
		}

		protected override void SetPopupContents() {
			npc.Texture = ResourcesMgr.LoadResource("UI/NPC/NPC_Oracle") as Texture2D;
			GenerateCode();
			base.SetPopupContents();
		}

		protected override void StartPopup() {
			Fade = null;
			panel.IsInteractive = true;
			StartCoroutine(CheckTimer());
		}

		protected override void Update() {
			base.Update();
		}

		IEnumerator CheckTimer() {
			// The label counts down from duration to 1, e.g. 30 down to 1 for a duration of 30.
			for(byte count = 0; count < popupData.duration; count++) {
				timer.Text = string.Format(Util.LocalizedNameString("PLEASEINPUTNUMBER"), (popupData.duration - count));
				yield return new WaitForSeconds(1f);
			}
			if(verifyCount < 3) {
				GenerateCode();
				verifyCount++;
				StartCoroutine(CheckTimer());
			} else {
				OnCancel();
			}
		}

		public override void OnOK() {
			// Stops the countdown so it cannot expire while the entry is being checked.
			StopAllCoroutines();
			Verify();
		}

		void Verify() {
			// An empty code means the check has already passed, so this OK closes the popup and
			// unloads the NPC texture.
			if(string.IsNullOrEmpty(code)) {
				base.OnOK();
				ResourcesMgr.UnLoadResource("UI/NPC/NPC_Oracle");
			} else if(string.Equals(code, input.Text)) {
				code = string.Empty;
				input.IsVisible = false;
				codes.IsVisible = false;
				timer.IsVisible = false;
				button.Text = Util.LocalizedNameString("CLOSE");
				msg.Text = Util.LocalizedContentsString("CRACKDOWNPASS");
			} else if(verifyCount < 3) {
				PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("WRONGNUMBER"));
				GenerateCode();
				verifyCount++;
				StartCoroutine(CheckTimer());
			} else {
				OnCancel();
			}
		}

		public override void OnCancel() {
			WebController.Instance.FailMacroVerify();
			StopAllCoroutines();
			input.IsVisible = false;
			codes.IsVisible = false;
			timer.IsVisible = false;
			button.IsVisible = false;
			msg.Text = Util.LocalizedContentsString("CRACKDOWNSUCCESS");
		}
	}
}
