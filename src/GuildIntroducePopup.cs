/*
 * Edits the guild introduction: the label starts with the guild's current text, EnterIntroduce
 * lets the player type a new one, and ChangeIntroduce checks it and sends it. The local copy is
 * updated and the popup closes only when the server callback runs.
 */
namespace Ire {
	using UnityEngine;
	
	public class GuildIntroducePopup : Popup {
		public dfLabel guildIntroduce;

		protected override void SetPopupContents() {
			guildIntroduce.Text = GuildGUI.Instance.Guild.introduce;
		}

		void OnSubmittedIntroduce(string text) {
			guildIntroduce.Text = text;
		}

		public void EnterIntroduce() {
			StartCoroutine(Util.GetInputString(guildIntroduce.Text, true, OnSubmittedIntroduce));
		}

		public void ChangeIntroduce() {
			// Empty text, text over 100 characters, or text that IsBlockText flags is rejected
			// with a toast and nothing is sent.
			if(guildIntroduce.Text.Length == 0 || guildIntroduce.Text.Length > 100 || Util.IsBlockText(false, guildIntroduce.Text)) {
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONGGUILDINTRO"));
			} else {
				WebController.Instance.ChangeGuildIntroduce(guildIntroduce.Text, OnChangeIntroduce<object>);
			}
		}

		void OnChangeIntroduce<T>(T packet) {
			GuildGUI.Instance.Guild.introduce = guildIntroduce.Text;
			OnOK();
		}

		protected override void KeyUpdate() {
			if(Input.GetKeyUp(KeyCode.JoystickButton1) || Input.GetKeyUp(KeyCode.Escape)) {
				OnCancel();
			}
		}

		protected override void Update() {
			if(Fade != null) {
				Fade();
			}
		}
	}
}
