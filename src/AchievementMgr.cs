/*
 * Tracks the player's achievement progress, holding each achievement once in a dictionary by index
 * and once in a list in load order. For a quest, InitQuest picks the sub quests and drops pending
 * counts, OnStartPlay turns counting on, and matching events add to each achievement's uncommitted
 * quest count until OnEndQuest commits them and returns the changed ones for the caller to send.
 * Camp events instead add straight to the committed count and send at once. The server's reply
 * comes back through UpdateAchievements and refreshes an open achievement section. ClearQuest
 * throws away uncommitted counts.
 */
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 플레이어의 업적 진행 관리
	/// 전투 중에 올린 수는 전투가 끝날 때 확정해 서버로 보내고, 캠프에서 올린 수는 바로 보낸다.
	/// </summary>
	public class AchievementMgr
	{
		private Dictionary<int, Achievement> achievements = new Dictionary<int, Achievement>();
		/// <summary>
		/// Holds the same objects as the dictionary; loops walk this list so they go in load order.
		/// </summary>
		private List<Achievement> list = new List<Achievement>();

		// 진행 중인 전투의 서브 퀘스트 (이 업적들만 전투 중에 센다)
		private List<int> sub_quests = new List<int>();
		/// <summary>
		/// Quest events count only while this is true, from OnStartPlay until OnEndQuest,
		/// ClearQuest or InitQuest.
		/// </summary>
		private bool playing;

		public void Init(List<MyAchievementData> datas)
		{
			achievements.Clear();
			list.Clear();

			UpdateAchievements(datas);
		}

		/// <summary>
		/// 서버가 알려준 업적 정보로 갱신한다.
		/// </summary>
		public void UpdateAchievements(List<MyAchievementData> datas)
		{
			if (datas == null)
				return;

			for (int i = 0, count = datas.Count; i < count; ++i)
			{
				MyAchievementData data = datas[i];

				Achievement achievement = null;
				if (achievements.TryGetValue(data.index, out achievement))
				{
					// Set also zeroes the quest count, so an update during a quest drops that
					// quest's uncommitted progress.
					achievement.Set(data);
				}
				else
				{
					achievement = new Achievement(data);
					// Null when the table has no rows for the index; such an achievement is not
					// kept, so a later update tries it again.
					if (achievement.AchievementData == null)
						continue;		// 테이블에 없는 업적

					achievements.Add(data.index, achievement);
					list.Add(achievement);
				}
			}
		}

		public List<Achievement> GetAllAchievements(AchievementType type)
		{
			return list.FindAll(x => x.AchievementType == type);
		}

		public List<Achievement> GetAllAchievements(AchievementSubject subject)
		{
			return list.FindAll(x => x.AchievementSubject == subject);
		}

		/// <summary>
		/// 업적(서브 퀘스트 등)의 목표를 이루었나?
		/// </summary>
		public bool IsCompleteAchievement(int index)
		{
			Achievement achievement = null;
			if (achievements.TryGetValue(index, out achievement))
				return achievement.IsComplete();
			return false;
		}

		#region Quest
		public void InitQuest(QuestType type, int index, int level)
		{
			playing = false;

			sub_quests.Clear();
			SDataQuest quest = SystemDataMgr.Instance.QuestMgr.Find(index, level);
			if (quest != null)
			{
				// Zero means the slot has no sub quest.
				if (quest.SubQuest1 != 0) sub_quests.Add(quest.SubQuest1);
				if (quest.SubQuest2 != 0) sub_quests.Add(quest.SubQuest2);
				if (quest.SubQuest3 != 0) sub_quests.Add(quest.SubQuest3);
			}

			ClearQuestCount();
		}

		public void OnStartPlay()
		{
			playing = true;
		}

		public void OnKillMonster(int index)
		{
			AddQuestAchievementCount(AchievementSubject.KillObjectCount);
		}

		public void AddQuestAchievementCount(AchievementSubject subject)
		{
			if (playing == false)
				return;

			AddQuestCount(subject, 1);
		}

		// 이번 전투의 수를 올리고, 목표를 이룬 업적은 HUD 에 알린다.
		private void AddQuestCount(AchievementSubject subject, int add)
		{
			for (int i = 0, count = list.Count; i < count; ++i)
			{
				Achievement achievement = list[i];
				// Counting stops at the goal: with a goal of 10 and 9 counted, one more makes it
				// complete, the HUD is told once, and later adds skip it.
				if (achievement.AchievementSubject != subject || achievement.IsComplete())
					continue;
				// Sub quest achievements count only in the quest that lists them.
				if (achievement.AchievementType == AchievementType.SUB && sub_quests.Contains(achievement.Index) == false)
					continue;

				achievement.AddQuestCount(add);

				if (achievement.IsComplete() && PlayerHUD.Instance != null)
				{
					PlayerHUD.Instance.AchievementComplete(achievement);
				}
			}
		}

		/// <summary>
		/// 전투가 끝났다: 이번 전투의 수를 확정하고, 바뀐 업적들을 돌려준다 (서버로 보낼 것)
		/// </summary>
		public List<Achievement> OnEndQuest(QuestRecorder recorder, QuestType type, bool success)
		{
			if (success)
			{
				// AddQuestCount does not check playing, so these still count after ClearQuest or
				// before OnStartPlay.
				AddQuestCount(AchievementSubject.GAME_PLAY, 1);

				if (type == QuestType.WorldBoss)
				{
					AddQuestCount(AchievementSubject.AS_WORLDBOSS, 1);
				}
			}
			playing = false;

			List<Achievement> changed = new List<Achievement>();
			for (int i = 0, count = list.Count; i < count; ++i)
			{
				Achievement achievement = list[i];
				// Only achievements with a pending count are committed and returned; an empty list
				// means nothing to send.
				if (achievement.HasQuestCount())
				{
					achievement.CommitQuestCount();
					changed.Add(achievement);
				}
			}
			return changed;
		}

		/// <summary>
		/// 전투를 나간다: 확정하지 않은 수는 버린다.
		/// </summary>
		public void ClearQuest()
		{
			playing = false;
			sub_quests.Clear();

			ClearQuestCount();
		}

		private void ClearQuestCount()
		{
			for (int i = 0, count = list.Count; i < count; ++i)
			{
				list[i].ClearQuestCount();
			}
		}
		#endregion

		#region Camp
		public void OnGetGoods()
		{
			AddCampCount(AchievementSubject.EVENT_GET_GOODS, 1);
		}

		public void OnUpgradeItem(int stone_count)
		{
			AddCampCount(AchievementSubject.EVENT_ITEM_UPGRADE, stone_count);
		}

		public void OnItemUpgradeExp()
		{
			AddCampCount(AchievementSubject.EVENT_ITEM_UPGRADE_EXP, 1);
		}

		public void OnComposeItem()
		{
			AddCampCount(AchievementSubject.EVENT_ITEM_COMPOSE, 1);
		}

		public void OnExpeditionEnd()
		{
			AddCampCount(AchievementSubject.EVENT_EXPEDITION, 1);
		}

		public void AddCampAchievementCount(AchievementSubject subject)
		{
			AddCampCount(subject, 1);
		}

		/// <summary>
		/// 친구 수 업적은 지금 친구 수로 맞춘다.
		/// </summary>
		public void OnGetFriendList(int friend_count)
		{
			List<Achievement> changed = new List<Achievement>();
			for (int i = 0, count = list.Count; i < count; ++i)
			{
				Achievement achievement = list[i];
				if (achievement.AchievementSubject != AchievementSubject.EVENT_FRIEND || achievement.IsComplete())
					continue;

				// Only raises the count: with 3 counted, 5 friends sets 5, while 2 friends leaves
				// 3.
				if (achievement.GetCurCount() < friend_count)
				{
					achievement.SetCount(friend_count);
					changed.Add(achievement);
				}
			}
			SendAchievements(changed);
		}

		private void AddCampCount(AchievementSubject subject, int add)
		{
			// Zero or negative amounts, such as an upgrade using no stones, send nothing.
			if (add <= 0)
				return;

			List<Achievement> changed = new List<Achievement>();
			for (int i = 0, count = list.Count; i < count; ++i)
			{
				Achievement achievement = list[i];
				if (achievement.AchievementSubject != subject || achievement.IsComplete())
					continue;

				achievement.AddCount(add);
				changed.Add(achievement);
			}
			SendAchievements(changed);
		}

		private void SendAchievements(List<Achievement> changed)
		{
			// No request is made when nothing changed.
			if (changed.Count > 0)
			{
				WebController.Instance.SendAchievements(changed, OnSendAchievements);
			}
		}

		private void OnSendAchievements<T>(T data)
		{
			// Any other reply type skips the update but still refreshes the screen.
			Res_UpdateAchieve res = data as Res_UpdateAchieve;
			if (res != null)
			{
				UpdateAchievements(res.achieves);
			}
			OnUpdateDailyAchievement();
		}

		/// <summary>
		/// 매일 갱신되는 업적이 바뀌었다: 보고 있는 업적 화면을 새로 그린다.
		/// </summary>
		public void OnUpdateDailyAchievement()
		{
			if (CampMgr.Instance == null)
				return;

			// Only the achievement section is redrawn; other sections are left alone.
			AchievementSection section = CampMgr.Instance.CurSection as AchievementSection;
			if (section != null)
			{
				section.Refresh();
			}
		}
		#endregion
	}
}
