/*
 * Shows the level passed as data, playing a level-up particle and tween before the base start.
 */
namespace Ire {
	using UnityEngine;
	
	public class LevelupPopup : Popup {
		public dfTweenGroup tween;
		public dfLabel level;

		public override void SetData<T>(T data) {
			level.Text = data.ToString();
		}

		protected override void StartPopup() {
			Util.PlayParticle("Particle/UI/UI_Levelup_02");
			tween.Play();
			base.StartPopup();
		}
	}
}
