/*
 * Mine version of the expedition task viewer. It selects the MINE expedition, picks mine particles
 * by expedition status, shows the raider's name when the mine was attacked, and pays rewards as
 * gold. SetReward or UpgradeReward records the gold gain and updates the player's gold before
 * PlayReward animates the counter.
 */
using UnityEngine;

namespace Ire
{
	public class MineTaskViewer : ExpeditionTaskViewer
	{
		public dfLabel invader;

		public override void Init ()
		{
			base.Init ();

			if (task != null)
			{
				// Either attacked state shows plunder_name; any other status, or a missing task,
				// hides the label.
				if (task.expedition_status == (int)BMNet.ExpeditionStatus.RUN_ATTACKED || task.expedition_status == (int)BMNet.ExpeditionStatus.END_ATTACKED)
				{
					invader.IsVisible = true;
					invader.Text = task.plunder_name;
				}
				else
				{
					invader.IsVisible = false;
				}
			}
			else
			{
				invader.IsVisible = false;
			}
		}

		protected override void GetTask ()
		{
			task = CampMgr.Instance.tasksMgr.GetExpedition (BMNet.ExpeditionType.MINE);
		}

		protected override void ViewExpedition ()
		{
			CampMgr.Instance.ViewMine ();
		}

		protected override void PlayRunningParticle ()
		{
			// A particle starts only when none is running, and statuses other than the three
			// listed start none.
			if (particle == null)
			{
				switch (task.expedition_status)
				{
				case (int)BMNet.ExpeditionStatus.RUN:
						particle = Util.PlayParticle ("Particle/UI/UI_Working_Mine_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.RUN_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Attack_Mine_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.END_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Captured_Mine_01", transform);
						break;
				}
			}
		}

		protected override void PlayCompleteParticle ()
		{
			if (particle == null)
			{
				switch (task.expedition_status)
				{
				// On completion an unattacked mine shows the finish effect, while attacked states
				// keep their attack or captured effect.
				case (int)BMNet.ExpeditionStatus.RUN:
						particle = Util.PlayParticle ("Particle/UI/UI_Finish_Mine_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.RUN_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Attack_Mine_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.END_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Captured_Mine_01", transform);
						break;
				}
			}
		}

		protected override void PlayRewardParticle ()
		{
			reward_particle = Util.PlayParticle ("Particle/UI/UI_Get_Gold_02", transform);
		}

		protected override void PlayReward ()
		{
			// Animates up from the pre-reward total, for example from 1000 to 1500 when
			// reward_value is 500.
			CampMgr.Instance.IncreaseGold (Player.Instance.Gold - reward_value, Player.Instance.Gold);
		}

		protected override void SetReward (BMNet.Res_ExpeditionEnd packet)
		{
			// The gain is the server's remaining gold minus the current gold, for example 1500 -
			// 1000 = 500. It must be computed before Gold is overwritten.
			reward_value = packet.remain_gold - Player.Instance.Gold;
			Player.Instance.Gold = packet.remain_gold;
		}

		public override void UpgradeReward (BMNet.Res_ExpeditionUpgrade packet)
		{
			reward_value = packet.remain_gold - Player.Instance.Gold;
			Player.Instance.Gold = packet.remain_gold;

			// An upgrade animates the gold right after storing it.
			PlayReward ();
		}

		protected override void OnRewardTutorial ()
		{
			CampMgr.Instance.PlayTutorialParagraph ();
		}
	}
}
