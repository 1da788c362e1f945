/*
 * Shows the temple expedition task from the camp's task manager. While the task runs it offers an
 * ad button, unless the player already has a buff in a set type range. The ad flow goes ShowAds,
 * then AdsForTemple, then OnBuyBuff, which hides the button and plays the reward particle and
 * reward. A reward is requested only once no time remains.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	// 고대 유적 중 pve 를 관리하는 컨트롤러
	public class TempleTaskViewer : ExpeditionTaskViewer
	{
		public dfButton templeAd;

		protected override void GetTask()
		{
			task = CampMgr.Instance.tasksMgr.GetExpedition( ExpeditionType.TEMPLE );	// pve 정보 
		}

		protected override void OnRunning()
		{
			base.OnRunning();
			
			CheckTempleAd();
		}
		
		public void CheckTempleAd()
		{
			// The button is shown only while time remains, and it is hidden again if any player
			// buff has a type from 225 to 235 and remain_sec above 0.
			if( RemainSec() > 0 ) {
				
				templeAd.IsVisible = true;
				
				var buffs = Player.Instance.Buff;
				var size = buffs.Count;
				
				for( int i = 0; i < size; i++ ) {
					CharacterBuff buff = buffs[i];
					if( buff.type >= 225 && buff.type <= 235 && buff.remain_sec > 0 ) {
						templeAd.IsVisible = false;
					}
				}
			}
			else {
				templeAd.IsVisible = false;
			}
		}
		
		protected override void OnComplete()
		{
			base.OnComplete();

			templeAd.IsVisible = false;
		}

		protected override void OnClose()
		{
			base.OnClose();
			
			templeAd.IsVisible = false;
		}
		
		protected override void ViewExpedition()
		{
			CampMgr.Instance.ViewTemple(); // 해당 화면으로 이동
		}

		public override void GetReward()
		{
			// Before the time runs out nothing is sent, so early calls do nothing.
			if( RemainSec() <= 0 ) {
				WebController.Instance.EndExpedition( task.expedition_index, OnRewardExpedition );
			}
		}

		protected override void OnRewardExpedition()
		{
			templeAd.IsVisible = false;
		}
		
		protected override void PlayRunningParticle()
		{
			// The null check stops particles from stacking. ClearParticle resets the field so a
			// new one can play.
			if( particle == null ) {
				particle=Util.PlayParticle("Particle/UI/UI_Working_Temple_01", transform );
			}
		}
		protected override void PlayCompleteParticle()
		{
			if( particle == null ) {
				particle=Util.PlayParticle("Particle/UI/UI_Finish_Temple_01", transform);
			}
		}

		protected override void PlayRewardParticle()
		{
			// This assignment has no null check, so each call replaces reward_particle.
			reward_particle=Util.PlayParticle("Particle/UI/UI_Get_Temple_02", transform);
		}
		protected override void PlayReward()	// 보상 알림
		{
			CampMgr.Instance.PlayTempleParticle();
			CampMgr.Instance.SetPlayerData();
		}
		
		public void ViewAds()
		{
			GameCore.ShowAds("expeditionVideo", OnViewAds);
		}

		public void OnViewAds( bool is_ok )
		{
			if( is_ok ) {
				WebController.Instance.AdsForTemple( OnBuyBuff );
			}
			else {
				// A failed or skipped ad only shows a toast, and no request is sent.
				CampMgr.Instance.AddToast( Util.LocalizedContentsString( "NOMORE_AD_NOW" ) );
			}
		}

		/// <summary>
		/// The returned data is not used. Only the UI is updated.
		/// </summary>
		void OnBuyBuff<T>( T data )
		{
			OnRewardExpedition();
			
			PlayRewardParticle();
			OnPlayReward();
		}
	}
}
