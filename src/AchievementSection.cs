/*
 * Lets the player claim an achievement's reward. GetReward accepts only an Achievement whose state
 * is AS_NOT_GET_REWARD, remembers it, blocks closing the camp and sends a web request. OnGetReward
 * then re-enables closing, advances that achievement's grade and reloads the player data. It shows
 * any items received, resets the tab list and moves the tutorial overlay on when a tutorial is
 * running.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 업적 화면: 탭(AchievementTabControl)별 업적 목록과 보상 받기
	/// </summary>
	public class AchievementSection : Section
	{
		public RewardConfirm reward_confirm;

		private AchievementTabControl tab_control;
		private Achievement reward;

		public void SetTabControl(AchievementTabControl tab_control)
		{
			this.tab_control = tab_control;
		}

		/// <summary>
		/// 목표를 이룬 업적의 보상을 받는다 (보상 버튼)
		/// </summary>
		public void GetReward<T>(T data)
		{
			Achievement achievement = data as Achievement;
			if (achievement == null || achievement.GetState() != AchievementState.AS_NOT_GET_REWARD)
				return;

			// Kept because the callback receives only the server response and must still know
			// which achievement to advance.
			reward = achievement;

			CampMgr.Instance.EnableClose(false);
			WebController.Instance.RequestAchievementReward(achievement, OnGetReward);
		}

		private void OnGetReward<T>(T data)
		{
			CampMgr.Instance.EnableClose(true);

			Res_GetAchieveReward res = data as Res_GetAchieveReward;

			if (reward != null)
			{
				reward.NextGrade();
				reward = null;
			}

			CampMgr.Instance.SetPlayerData();

			if (res != null && res.item != null && res.item.item_count > 0)
			{
				reward_confirm.Init(res.item, null);
			}

			Refresh();

			if (CampMgr.Instance.IsTutorial)
			{
				CampMgr.Instance.NextTutorialOverlay();
			}
		}

		public void Refresh()
		{
			if (tab_control != null)
			{
				tab_control.Reset();
			}
		}

		protected override void Clear()
		{
			tab_control = null;
			reward = null;

			base.Clear();
		}
	}
}
