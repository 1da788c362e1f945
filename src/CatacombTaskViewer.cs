/*
 * Shows and rewards the catacomb expedition, which yields bone. It takes its task from the camp
 * task manager and picks its particles from the task's expedition status. SetReward or
 * UpgradeReward must run before PlayReward: each stores the gain in reward_value and has already
 * written the new total into Player.Instance.Bone.
 */
using UnityEngine;

namespace Ire
{
	// 묘지: 본을 캐는 탐험 건물
	public class CatacombTaskViewer : ExpeditionTaskViewer
	{
		public dfLabel invader;

		public override void Init ()
		{
			base.Init ();

			// The invader name shows only while the catacomb is under attack or has been captured;
			// a null task hides the label.
			if (task != null && (task.expedition_status == (int)BMNet.ExpeditionStatus.RUN_ATTACKED || task.expedition_status == (int)BMNet.ExpeditionStatus.END_ATTACKED))
			{
				invader.IsVisible = true;
				invader.Text = task.plunder_name;
			}
			else
			{
				invader.IsVisible = false;
			}
		}

		protected override void GetTask ()
		{
			task = CampMgr.Instance.tasksMgr.GetExpedition (BMNet.ExpeditionType.CATACOMB);
		}

		protected override void ViewExpedition ()
		{
			CampMgr.Instance.ViewCatacomb ();
		}

		protected override void PlayRunningParticle ()
		{
			// A particle plays only when none is already stored, so repeated calls do not stack
			// effects.
			if (particle == null)
			{
				switch (task.expedition_status)
				{
				case (int)BMNet.ExpeditionStatus.RUN_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Attack_Catacomb_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.END_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Captured_Catacomb_01", transform);
						break;

				default:
						particle = Util.PlayParticle ("Particle/UI/UI_Working_Catacomb_01", transform);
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
				case (int)BMNet.ExpeditionStatus.RUN_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Attack_Catacomb_01", transform);
						break;

				case (int)BMNet.ExpeditionStatus.END_ATTACKED:
						particle = Util.PlayParticle ("Particle/UI/UI_Captured_Catacomb_01", transform);
						break;

				default:
						particle = Util.PlayParticle ("Particle/UI/UI_Finish_Catacomb_01", transform);
						break;
				}
			}
		}

		protected override void PlayRewardParticle ()
		{
			reward_particle = Util.PlayParticle ("Particle/UI/UI_Get_Bone_02", transform);
		}

		protected override void PlayReward ()
		{
			// The count runs from the old total to the new one, for example from 100 to 150 when
			// 50 bone was gained.
			CampMgr.Instance.IncreaseBone (Player.Instance.Bone - reward_value, Player.Instance.Bone);
		}

		protected override void SetReward (BMNet.Res_ExpeditionEnd packet)
		{
			// The gain must be worked out before Bone is overwritten: remain_bone 150 with Bone
			// 100 gives reward_value 50.
			reward_value = packet.remain_bone - Player.Instance.Bone;
			Player.Instance.Bone = packet.remain_bone;
		}

		public override void UpgradeReward (BMNet.Res_ExpeditionUpgrade packet)
		{
			reward_value = packet.remain_bone - Player.Instance.Bone;
			Player.Instance.Bone = packet.remain_bone;

			// Unlike SetReward, an upgrade plays the reward count at once.
			PlayReward ();
		}
	}
}
