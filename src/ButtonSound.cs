/*
 * Plays the audio entry named audio_id whenever the dfControl on the same object is clicked. The
 * handler is attached in OnEnable and removed in OnDisable, so a disabled object plays nothing.
 */
using UnityEngine;

namespace Ire
{
	public class ButtonSound : MonoBehaviour 
	{
		private dfControl   control;
		public  string      audio_id = "Ui_Main_button_01";
		
		private void Awake() {
			control = GetComponent<dfControl>( );
		}

		private void OnEnable() {
			if (control != null) {
				control.Click += OnClick;
			}
		}

		private void OnDisable() {
			if (control != null) {
				control.Click -= OnClick;
			}
		}

		private void OnDestroy() {
		}

		private void OnClick( dfControl sender, dfMouseEventArgs args ) {
			AudioController.Play( audio_id );
		}
	}
}
