/*
 * Drives the camp's salvation entry. Init picks one of three states from the season-end flag and
 * the bloody day seconds counted by CampMgr's tasksMgr. Closed disables the button. Running
 * enables it and shows a countdown that RunningTask refreshes every second until the seconds reach
 * 0, then calls EndTask. Complete enables the button with the label hidden. ViewSection opens the
 * salvation view, or shows a toast once the season has ended.
 */
using UnityEngine;
using System.Collections;

namespace Ire
{
	// 구원(타락자 사냥): 시즌이 열려 있으면 들어갈 수 있고, 블러디 데이 동안 남은 시간을 보여준다.
	public class SalvationTaskViewer : TaskViewer
	{
		public dfButton button;
		public dfLabel bloodyday;

		public override int RemainSec ()
		{
			return CampMgr.Instance.tasksMgr.BloodyDaySec;
		}

		public override int TotalSec ()
		{
			return 0;
		}

		public override int ShieldSec ()
		{
			return 0;
		}

		public override void Init ()
		{
			base.Init ();

			// Season end takes priority over any remaining bloody day time.
			if (Player.Instance.SalvationSeasonEnd)
			{
				OnClose ();
			}
			else if (RemainSec () > 0)
			{
				OnRunning ();
			}
			else
			{
				OnComplete ();
			}
		}

		// 블러디 데이 남은 시간은 CampMgr.tasksMgr 가 센다.
		protected override void GetTask ()
		{
		}

		protected override void OnRunning ()
		{
			button.IsEnabled = true;
			bloodyday.IsVisible = true;

			base.OnRunning ();
		}

		protected override IEnumerator RunningTask ()
		{
			while (RemainSec () > 0)
			{
				bloodyday.Text = Util.ConvertSimpleTimeString (RemainSec ());
				// RemainSec is read again on each pass, so the label follows the counter in
				// tasksMgr rather than a local countdown.
				yield return new WaitForSeconds (1);
			}

			EndTask ();
		}

		protected override void OnComplete ()
		{
			button.IsEnabled = true;
			bloodyday.IsVisible = false;

			base.OnComplete ();
		}

		protected override void OnClose ()
		{
			button.IsEnabled = false;
			bloodyday.IsVisible = false;

			base.OnClose ();
		}

		protected override void PlayRunningParticle ()
		{
			// Creates the particle only once; later calls keep the existing one.
			if (particle == null)
				particle = Util.PlayParticle ("Particle/UI/UI_Working_Salvation_01", transform);
		}

		public override void ViewSection ()
		{
			if (Player.Instance.SalvationSeasonEnd)
			{
				CampMgr.Instance.AddToast (Util.LocalizedContentsString ("ENDHUNTSEASON"));
				return;
			}

			CampMgr.Instance.ViewSalvation ();
		}
	}
}
