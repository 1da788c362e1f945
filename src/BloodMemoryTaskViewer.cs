/*
 * Drives the world-map blood memory entry from the task in CampMgr's tasksMgr. GetTask takes the
 * task. Init picks the closed, running or complete look from its status and remaining seconds.
 * While running, the timer label is refreshed once a second until EndTask. ViewSection opens the
 * blood memory section through CampMgr.
 */
using UnityEngine;
using System.Collections;

namespace Ire
{
	// 블러드 메모리: 시즌 진행 중이면 남은 시간을, 끝났으면 랭킹을 볼 수 있다.
	public class BloodMemoryTaskViewer : TaskViewer
	{
		public dfButton button;
		public dfLabel timer;

		protected ExpeditionMgr.BloodMemoryTask task;

		public ExpeditionMgr.BloodMemoryTask Task
		{
			get { return task; }
		}

		public override int RemainSec ()
		{
			return task.remain_sec;
		}

		public override int TotalSec ()
		{
			// Only a remaining time is tracked, so the total and shield durations both report 0.
			return 0;
		}

		public override int ShieldSec ()
		{
			return 0;
		}

		public override void Init ()
		{
			base.Init ();

			// Example: status Rank with remain_sec 120 shows the running timer. Rank with 0
			// seconds, or any status other than Pass, falls through to complete, which keeps the
			// button enabled.
			if (task.status == (int)ExpeditionMgr.State.Pass)
			{
				OnClose ();
			}
			else if (task.status == (int)ExpeditionMgr.State.Rank && RemainSec () > 0)
			{
				OnRunning ();
			}
			else
			{
				OnComplete ();
			}
		}

		protected override void GetTask ()
		{
			task = CampMgr.Instance.tasksMgr.BloodMemory;
		}

		protected override void OnRunning ()
		{
			button.IsEnabled = true;
			timer.IsVisible = true;

			base.OnRunning ();
		}

		protected override IEnumerator RunningTask ()
		{
			// remain_sec is read again on every pass; this loop never lowers it itself.
			while (RemainSec () > 0)
			{
				timer.Text = Util.ConvertSimpleTimeString (RemainSec ());
				yield return new WaitForSeconds (1);
			}

			EndTask ();
		}

		protected override void OnComplete ()
		{
			button.IsEnabled = true;
			timer.IsVisible = false;

			base.OnComplete ();
		}

		protected override void OnClose ()
		{
			button.IsEnabled = false;
			timer.IsVisible = false;

			base.OnClose ();
		}

		protected override void PlayRunningParticle ()
		{
			// The particle is created only once; later calls keep the existing one.
			if (particle == null)
				particle = Util.PlayParticle ("Particle/UI/UI_Working_BloodMemory_01", transform);
		}

		public override void ViewSection ()
		{
			CampMgr.Instance.ViewBloodMemory ();
		}
	}
}
