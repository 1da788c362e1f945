/*
 * Camp task button for the crack section, unlocked once quest 20057 at level 1 is cleared. There
 * is no timed task, so all timer values are zero and GetTask does nothing. Init picks either the
 * running look (white button, hidden condition, animation and particle) or the closed look (gray
 * button, visible condition). ViewSection opens the crack view only after the same quest check.
 */
using UnityEngine;

using BMNet;

namespace Ire
{
	public class CrackTaskViewer : TaskViewer
	{
		public dfButton button;

		public dfSpriteAnimation anim;

		public override int RemainSec (){ return 0; }
		public override int TotalSec (){ return 0; }
		public override int ShieldSec (){ return 0; }

		protected override void GetTask (){}

		protected override void OnRunning ()
		{
			button.NormalBackgroundColor = button.FocusBackgroundColor = Color.white;
			button.TextColor = button.FocusTextColor = Color.white;

			if (condition != null)
				condition.IsVisible = false;
			if (anim != null)
				anim.Play();
			
			PlayRunningParticle ();
		}
		
		/// <summary>
		/// A completed task is shown exactly like a running one.
		/// </summary>
		protected override void OnComplete ()
		{
			OnRunning ();
		}
		
		protected override void OnClose ()
		{
			if (condition != null) condition.IsVisible = true;

			button.NormalBackgroundColor = button.FocusBackgroundColor = Color.gray;
			button.TextColor = button.FocusTextColor = Color.gray;
			
			base.OnClose ();
		}

		protected override void EndTask ()
		{
			base.EndTask ();
			// Runs after the base end-task handling; the animation started in OnRunning is stopped
			// and reset here.
			if (anim != null) {
				anim.Stop();
				anim.Reset();
			}
		}

		public override void Init ()
		{
			if (Util.IsClearedQuest (20057, 1)) {
				OnRunning ();
			} else OnClose ();
		}

		protected override void PlayRunningParticle ()
		{
			// Only one particle is created; later calls keep the existing instance.
			if (particle == null)
				particle = Util.PlayParticle ("Particle/UI/UI_Working_Crack_01", transform);
		}

		public override void ViewSection (){
			if(Util.IsClearedQuest(20057, 1)){
				CampMgr.Instance.ViewCrack();
			}
		}
	}

}
