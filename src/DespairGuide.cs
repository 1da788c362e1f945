/*
 * Shows one despair floor's details and starts a run on it. Init fills the labels from an
 * SDataDespair and enables the start button only for an active floor; Clear hides the panel and
 * drops the data. CreateQuest checks the data, the active flag, tickets and inventory space before
 * it turns off closing and sends the create request. OnCreateDespair then stores the floor data
 * and the response and moves to the game.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 디스페어 층 안내: 층 정보와 보상을 보여주고, 열린 층이면 도전을 시작한다.
	/// </summary>
	public class DespairGuide : MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel labelStep;
		public dfLabel labelName;
		public dfLabel labelBoss;
		public dfLabel labelRecommend;
		public dfLabel labelLimitTime;
		public dfLabel labelReward;
		public dfButton btStart;

		private SDataDespair despair;
		private bool bActive;

		public void Init(int step, bool bActive, SDataDespair data)
		{
			this.bActive = bActive;
			this.despair = data;

			panel.IsVisible = true;

			// STEPSUCCESS is a format string that takes the floor number (Name) as its argument.
			labelStep.Text = string.Format(Util.LocalizedNameString("STEPSUCCESS"), data.Name);
			// QuestIndex also serves as the localization key for the floor name.
			labelName.Text = Util.LocalizedNameString(data.QuestIndex.ToString());

			SDataMonster boss = SystemDataMgr.Instance.MonsterMgr.Find(data.Boss);
			// An unknown Boss id leaves the boss label empty.
			labelBoss.Text = boss != null ? Util.LocalizedNameString(boss.Localize.ToString()) : string.Empty;

			labelRecommend.Text = string.Format(Util.LocalizedContentsString("RECOMMENDLEVEL"), data.RecommendLevel);
			labelLimitTime.Text = Util.ConvertSimpleTimeString(data.LimitTime);

			labelReward.Text = Util.AppendString(
				Util.SpriteMarkup("Icon_Exp"), Util.ConvertNumberForm(data.RewardEXP), ' ',
				Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(data.RewardGold), ' ',
				Util.SpriteMarkup("Icon_Despair_Soul_01"), Util.ConvertNumberForm(data.RewardSoul));

			btStart.IsEnabled = bActive;
		}

		public void Clear()
		{
			panel.IsVisible = false;
			despair = null;
			bActive = false;
		}

		/// <summary>
		/// 이 층에 도전한다 (시작 버튼)
		/// </summary>
		public void CreateQuest()
		{
			// After Clear, or on an inactive floor, the button does nothing.
			if (despair == null || bActive == false)
				return;

			// The ticket count is read from the DespairUIMgr singleton; at zero or less a toast is
			// shown and no request is sent.
			if (Singleton<DespairUIMgr>.Instance.curTicketCount <= 0)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOT_ENOUGH_DESPAIR_TICKET"));
				return;
			}

			// The full-inventory check is skipped during the tutorial.
			if (CampMgr.Instance.IsTutorial == false && Player.Instance.InvenMgr.IsMax)
			{
				CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
				return;
			}

			// Closing is turned off before the request goes out.
			CampMgr.Instance.EnableClose(false);
			// QuestLevel is narrowed to a byte for the request.
			WebController.Instance.RequestCreateDespair(despair.QuestIndex, (byte)despair.QuestLevel, OnCreateDespair);
		}

		private void OnCreateDespair<T>(T data)
		{
			// The floor data and the response are stored in static fields on DespairMgr and
			// GameMgr before GoToGame.
			DespairMgr.DespairData = despair;
			// A response of any other type becomes null through the as cast.
			GameMgr.response = data as Res_CreateDespair;

			Singleton<DespairUIMgr>.Instance.bGameStart = true;

			CampMgr.Instance.GoToGame();
		}
	}
}
