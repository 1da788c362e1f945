/*
 * Shows a popup that cannot be dismissed: OK, cancel and CancelPopup do nothing.
 */
namespace Ire {
	using UnityEngine;
	
	public class MacroBlockPopup : Popup {
		protected override void StartPopup() {
			Fade = null;
			panel.IsInteractive = true;
		}

		public override void OnOK() {
		}

		public override void OnCancel() {
		}

		public override void CancelPopup() {
		}
	}

}
