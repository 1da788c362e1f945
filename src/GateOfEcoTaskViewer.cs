/*
 * Viewer for the Gate of Eco expedition, taking its task from the camp task manager. Init shows
 * only the running or complete state, with no shield handling, and treats a missing task as
 * complete. Tapping with time used up ends the expedition; while it runs, tapping offers a
 * gem-priced eco buff through a yes/no popup, and a confirmed purchase plays the reward effects.
 */
using UnityEngine;

using BMNet;

namespace Ire
{
	public class GateOfEcoTaskViewer : ExpeditionTaskViewer
	{
		protected override void GetTask()
		{
			task = CampMgr.Instance.tasksMgr.GetExpedition(BMNet.ExpeditionType.GateOfEco);
		}

		/// <summary>
		/// Replaces the base Init entirely; base.Init is not called.
		/// </summary>
		public override void Init()
		{
			GetTask ();

			// 정상적인 진행 중
			if(task != null)
			{
				// 보상을 받을 수 있나?
				if (RemainSec() > 0)
				{
					OnRunning();
				}
				else
				{
					OnComplete();
				}
			}
			else
			{
				OnComplete();
			}
		}

		public override void ViewSection()
		{
			if(task != null)
			{
				GetReward();
			}

		}

		public override void GetReward()
		{
			if (RemainSec () <= 0)
			{
				// The purchase count is reset before ending the expedition.
				Player.Instance.BuyEco = 0;
				WebController.Instance.EndExpedition(task.expedition_index, OnRewardExpedition);
			}
			else
			{
				SDataExpedition expediton = SystemDataMgr.Instance.ExpeditionMgr.Find(task.expedition_index, task.expedition_level);
				SDataLocalize popup = SystemDataMgr.Instance.LocalizeMgr.Find("BUYECOBUFF");

				string[] args = new string[3];
				args[0] = popup.Name;
				args[1] = string.Format(popup.Contents, Util.LocalizedNameString(task.expedition_index.ToString()));

				if (Player.Instance.BuyEco > 0)
				{
					// Price is UpgradeGem + 40 * (2 * BuyEco - 1); with UpgradeGem 100 and BuyEco
					// 2 that is 100 + 40 * 3 = 220 gems.
					args[2] = popup.Name + '\n' + Util.SpriteMarkup("Icon_Gem") + Util.ConvertNumberForm(expediton.UpgradeGem + 40 * (Player.Instance.BuyEco + (Player.Instance.BuyEco-1)));
				}
				else
				{
					args[2] = popup.Name + '\n' + Util.SpriteMarkup("Icon_Gem") + Util.ConvertNumberForm(expediton.UpgradeGem);
				}

				Popup yesno = PopupMgr.AddPopup(PopupType.TWO, OnConfirmBuyEco);
				yesno.SetData(args);
			}
		}

		/// <summary>
		/// A refused popup sends nothing.
		/// </summary>
		protected void OnConfirmBuyEco(bool is_ok)
		{
			if (is_ok)
			{
				WebController.Instance.BuyEcoBuff(OnBuyBuff);
			}
		}

		void OnBuyBuff<T>(T data)
		{
			// 보상.
			PlayRewardParticle();

			OnPlayReward();

			if (CampMgr.Instance.IsTutorial)
			{
				CampMgr.Instance.NextTutorialOverlay();
			}
		}

		protected override void ViewExpedition()
		{
			// 보상 UI!!
			CampMgr.Instance.ViewGateOfEco();
		}

		protected override void PlayRunningParticle()
		{
			// The running particle is created only when none exists, so repeated calls do not
			// stack effects.
			if(particle == null)
			{
				particle = Util.PlayParticle("Particle/UI/UI_Working_GateOfEco_01", transform);
			}
		}
		
		protected override void PlayCompleteParticle()
		{
			if(particle == null)
			{
				particle = Util.PlayParticle("Particle/UI/UI_Finish_GateOfEco_01", transform);
			}
		}

		protected override void PlayRewardParticle()
		{
			reward_particle = Util.PlayParticle("Particle/UI/UI_Get_Eco_02", transform);
		}

		protected override void PlayReward()
		{
			CampMgr.Instance.PlayEcoParticle();
			CampMgr.Instance.SetPlayerData();
		}
	}
}
