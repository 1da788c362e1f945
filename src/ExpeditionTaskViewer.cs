/*
 * Base viewer for camp buildings whose task is an ExpeditionInfo, feeding the task's remaining,
 * total and shield seconds to the TaskViewer timing methods. Init chooses the running, complete or
 * closed state and starts the shield effect when shield time remains. The RunningTask coroutine
 * refreshes the timer label each second until remaining time reaches zero, then EndTask, which
 * also restarts the shield if it is still active. GetReward picks the server call from the
 * expedition status, and the reward reply plays particles, calls the SetReward hook and schedules
 * PlayReward one second later. Subclasses supply the particles, the reward effect and the
 * expedition view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BMNet;

namespace Ire
{
	public abstract class ExpeditionTaskViewer : TaskViewer
	{
		public dfControl icon;
		public dfLabel timer;

		protected int reward_value;
		protected GameObject reward_particle;

		private GameObject shield_particle;

		protected ExpeditionInfo task;
		/// <summary>
		/// Read-only access to the current expedition; PlunderConfirm reads its index, level and
		/// remaining time through this.
		/// </summary>
		public ExpeditionInfo Task
		{
			get
			{
				return task;
			}
		}
		protected abstract void PlayCompleteParticle();
		protected abstract void PlayRewardParticle ();
		protected abstract void PlayReward ();
		protected abstract void ViewExpedition();

		public override int RemainSec()
		{
			return task.remain_sec;
		}

		public override int TotalSec()
		{
			return task.total_sec;
		}

		public override int ShieldSec()
		{
			return task.shield_remain_sec;
		}

		public override void Init()
		{
			base.Init();

			if(task != null)
			{
				if (RemainSec() > 0)
				{
					OnRunning();
				}
				else
				{
					OnComplete();
				}

				// Shield time is checked separately from the running or complete state, so either
				// state can show the shield.
				if (ShieldSec() > 0)
				{
					OnShield();
				}
			}
			else
			{
				// With no task the icon is disabled through OnClose.
				OnClose();
			}
		}

		protected override void OnRunning()
		{
			icon.IsEnabled = true;

			if(timer != null)
				timer.IsVisible = true;

			base.OnRunning ();
		}

		protected override void OnComplete()
		{
			icon.IsEnabled = true;

			if(timer != null)
				timer.IsVisible = false;

			base.OnComplete();

			PlayCompleteParticle();
		}

		protected override void OnClose()
		{
			if(timer != null)
				timer.IsVisible = false;

			icon.IsEnabled = false;

			base.OnClose();
		}

		/// <summary>
		/// The loop only ends when task.remain_sec reaches zero; this class never writes that
		/// field.
		/// </summary>
		protected override IEnumerator RunningTask()
		{
			// 보상을 받을 수 있나?
			while (RemainSec() > 0)
			{
				// 진행 중.
				if(timer != null)
					timer.Text = Util.ConvertSimpleTimeString(RemainSec());
				yield return new WaitForSeconds(1);
			}

			EndTask();
		}

		protected void OnShield()
		{
			icon.IsEnabled = true;

			StartShield();

			StartCoroutine(RunningShield());
		}

		/// <summary>
		/// Status 0 with time used up ends the expedition; RUN_ATTACKED claims the plunder reward;
		/// any other status, or status 0 with time left, does nothing.
		/// </summary>
		public virtual void GetReward()
		{
			if (this.task.expedition_status == 0)
			{
				if (RemainSec() <= 0)
				{
					WebController.Instance.EndExpedition(task.expedition_index, OnRewardExpedition);
				}
			}
			else if (this.task.expedition_status == (int)BMNet.ExpeditionStatus.RUN_ATTACKED)
			{
				WebController.Instance.GivePlunderReward(task, OnGiveReward);
			}
		}

		protected virtual void SetReward(Res_ExpeditionEnd packet)
		{

		}

		public virtual void UpgradeReward(Res_ExpeditionUpgrade packet)
		{

		}

		protected virtual void OnRewardTutorial()
		{
			CampMgr.Instance.NextTutorialOverlay();
		}

		protected virtual void OnPlayReward()
		{
			// Invoke calls PlayReward by name after one second, so renaming that method silently
			// stops the reward effect.
			Invoke("PlayReward", 1);
		}

		protected virtual void OnRewardExpedition()
		{

		}

		/// <summary>
		/// Order: subclass hook, reward particle, SetReward with the reply, delayed PlayReward,
		/// then the tutorial step if one is running.
		/// </summary>
		protected void OnRewardExpedition<T>(T data)
		{
			OnRewardExpedition();

			var packet = data as Res_ExpeditionEnd;

			// 보상.
			PlayRewardParticle();

			SetReward(packet);

			OnPlayReward();

			if (CampMgr.Instance.IsTutorial)
			{
				OnRewardTutorial();
			}
		}

		void OnGiveReward<T>(T data)
		{
			CampMgr.Instance.AddToast(Util.LocalizedContentsString("ALREADYRETURNINVADER"));

			// 침입자가 떠난 건물을 새 정보로 다시 보여준다
			Clear();
			// Clear then Init re-reads the task and rebuilds the state.
			Init();
		}

		public override void ViewSection()
		{
			if (task != null)
			{
				if (RemainSec () > 0)
				{
					ViewExpedition ();
				}
				else
				{
					GetReward ();
				}
			}
		}

		/// <summary>
		/// Waits each second until shield time runs out, then removes the shield particle.
		/// </summary>
		protected IEnumerator RunningShield()
		{
			// 보안막? 보호?
			while (ShieldSec() > 0)
			{
				yield return new WaitForSeconds(1);
			}

			EndShield ();
		}

		protected override void EndTask()
		{
			base.EndTask();

			if (ShieldSec() > 0)
			{
				OnShield();
			}
		}

		void StartShield()
		{
			shield_particle = Util.PlayParticle("Particle/UI/UI_Shield_01", transform);
		}

		/// <summary>
		/// The null check keeps the particle from being destroyed and its resource unloaded twice.
		/// </summary>
		void EndShield()
		{
			if(shield_particle != null)
			{
				GameObject.Destroy(shield_particle);
				ResourcesMgr.UnLoadResource("Particle/UI/UI_Shield_01");
				shield_particle = null;
			}
		}

		protected override void ClearParticle()
		{
			if(shield_particle != null)
			{
				GameObject.Destroy(shield_particle);
				ResourcesMgr.UnLoadResource("Particle/UI/UI_Shield_01");
				shield_particle = null;
			}

			if(reward_particle != null)
			{
				GameObject.Destroy(reward_particle);
			}
			base.ClearParticle();
		}

		public virtual void OnCloseLevelUp()
		{
		}
	}
}
