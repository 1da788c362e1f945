/*
 * Refinery version of the expedition task viewer. It selects the SMELT expedition, picks refinery
 * particles by status, shows the raider's name after an attack, and pays an inventory item instead
 * of gold. The item from an end or upgrade packet goes into the inventory at once and is kept in
 * reward so PlayReward can show it in reward_confirm.
 */
using UnityEngine;

namespace Ire
{
	public class RefineryTaskViewer : ExpeditionTaskViewer
	{
		public dfLabel invader;

		public RewardConfirm reward_confirm;
		private BMNet.InventoryData reward;

		public override void Init ()
		{
			base.Init ();

			if (task != null)
			{
				// Only the two attacked states reveal plunder_name; otherwise the label is hidden,
				// including when no task exists.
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
			task = CampMgr.Instance.tasksMgr.GetExpedition (BMNet.ExpeditionType.SMELT);
		}

		protected override void ViewExpedition ()
		{
			CampMgr.Instance.ViewRefinery ();
		}

		protected override void PlayRunningParticle ()
		{
			// One status particle runs at a time; statuses other than the three listed play
			// nothing.
			if (particle == null)
			{
				switch (task.expedition_status)
				{
				case (int)BMNet.ExpeditionStatus.RUN:
						particle = Util.PlayParticle ("Particle/UI/UI_Working_Refinery_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.RUN_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Attack_Refinery_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.END_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Captured_Refinery_01", transform);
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
				// On completion an unattacked refinery shows the finish effect, while attacked
				// states keep their attack or captured effect.
				case (int)BMNet.ExpeditionStatus.RUN:
						particle = Util.PlayParticle ("Particle/UI/UI_Finish_Refinery_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.RUN_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Attack_Refinery_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.END_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Captured_Refinery_01", transform);
						break;
				}
			}
		}

		protected override void PlayRewardParticle ()
		{
			reward_particle = Util.PlayParticle ("Particle/UI/UI_Get_Ember_02", transform);
		}

		protected override void PlayReward ()
		{
			reward_confirm.Init (reward);
		}

		protected override void SetReward (BMNet.Res_ExpeditionEnd packet)
		{
			reward = packet.get_item;
			Player.Instance.InvenMgr.AddItem (packet.get_item, true);
		}

		public override void UpgradeReward (BMNet.Res_ExpeditionUpgrade packet)
		{
			// Nothing is shown here; the stored item appears only when PlayReward runs, through
			// OnPlayReward or OnCloseLevelUp.
			reward = packet.get_item;
			Player.Instance.InvenMgr.AddItem (packet.get_item, true);
		}

		protected override void OnPlayReward ()
		{
			PlayReward ();
		}

		public override void OnCloseLevelUp ()
		{
			PlayReward ();
		}
	}
}
