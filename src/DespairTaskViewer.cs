/*
 * Camp task button for the despair section, gated first by the despair config flag and then by
 * clearing quest 20032 at level 1. With the flag off, it shows a coming-soon label and a gray
 * button without entering the running or closed state. With the flag on, Init calls either
 * OnRunning, which enables the button and starts a particle, or OnClose, which disables the
 * button. ViewSection repeats both checks before opening the section.
 */
using UnityEngine;

using BMNet;

namespace Ire
{
	public class DespairTaskViewer : TaskViewer
	{
		public dfButton button;
		public dfLabel comingsoon;

		public override int RemainSec (){ return 0; }
		public override int TotalSec (){ return 0; }
		public override int ShieldSec (){ return 0; }

		public override void Init ()
		{
			if(GameCore.config.despair){
				if(comingsoon != null)
					comingsoon.IsVisible = false;
				
				if(Util.IsClearedQuest(20032, 1)){
					OnRunning ();
				} else OnClose ();
			}  else {
				// Only visibility and colors change in this branch; the button's enabled state is
				// left as it was.
				if(condition != null) condition.IsVisible = false;
				if(comingsoon != null) comingsoon.IsVisible = true;
				
				button.NormalBackgroundColor = button.FocusBackgroundColor = Color.gray;
				button.TextColor = button.FocusTextColor = Color.gray;
			}
		}

		protected override void GetTask (){}

		protected override void OnRunning ()
		{
			button.IsEnabled = true;
			if (condition != null)
				condition.IsVisible = false;
			PlayRunningParticle ();
		}
		
		protected override void OnComplete ()
		{
			OnRunning ();
		}
		
		protected override void OnClose ()
		{
			if (condition != null) condition.IsVisible = true;

			button.IsEnabled = false;
			base.OnClose ();
		}

		protected override void PlayRunningParticle ()
		{
			// The particle is created once and reused while the field stays set.
			if (particle == null)
				particle = Util.PlayParticle ("Particle/UI/UI_Working_Despair_01", transform);
		}

		public override void ViewSection (){
			if(GameCore.config.despair && Util.IsClearedQuest(20032, 1)){
				CampMgr.Instance.ViewDespair();
			}
		}
	}

}
