/*
 * Builds the altar quest list for the current difficulty: altar quests first, then other quests of
 * the same level, each as a prefab entry chosen by QuestType. Difficulty starts from the saved
 * selection, goes up only while altar quests exist at the next level and goes down to a minimum of
 * 1, rebuilding the list each time. Opening a quest guide routes the camp's close and escape
 * actions to CloseGuide, which clears both again.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 제단: 난이도별 퀘스트 목록에서 퀘스트를 골라 안내(QuestGuide)를 보고 전투를 시작한다.
	/// </summary>
	public class Altar : Section
	{
		public dfScrollPanel quests;
		public dfLabel difficultyLabel;
		public QuestGuide guide;
		public DifficultyRewardConfirm difficultyReward;

		private int difficulty = 1;

		// 보고 있는 난이도 (퀘스트 QuestLevel)
		public int Difficulty
		{
			get { return difficulty; }
		}

		protected override void Init()
		{
			base.Init();

			// 마지막으로 고른 난이도에서 시작한다.
			int level = 0;
			// A failed load or a saved value of 0 or less keeps the default of 1.
			if (SaveDataMgr.LoadUserData<int>("?tag=SELECTQUESTLEVEL", out level) && level > 0)
			{
				difficulty = level;
			}

			SetList();
		}

		private void SetList()
		{
			Util.AllRemoveChildControl(quests);
			difficultyLabel.Text = Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", difficulty));

			// 제단 퀘스트는 QuestInformation 으로 먼저, 그 뒤에 프롤로그는 PrologueInformation, 스토리(보스) 퀘스트는 StoryInformation 으로 보여준다.
			List<SDataQuest> list = SystemDataMgr.Instance.QuestMgr.GetQuestsList(QuestType.eQuest_Altar, difficulty);
			list.AddRange(SystemDataMgr.Instance.QuestMgr.GetAllQuest().FindAll(x => x.QuestLevel == difficulty && x.QuestType != QuestType.eQuest_Altar));
			for (int i = 0, count = list.Count; i < count; ++i)
			{
				SDataQuest quest = list[i];
				// A quest is open when it has no prerequisite (PrevIndex 0) or when its
				// prerequisite quest has been cleared at PrevLevel.
				bool open = quest.PrevIndex == 0 || Util.IsClearedQuest(quest.PrevIndex, quest.PrevLevel);

				// Quest types not listed get no entry, but their index still counts toward the
				// ZOrder of later entries.
				switch (quest.QuestType)
				{
				case QuestType.eQuest_Altar:
					QuestInformation information = AddInformation<QuestInformation>("UI/Camp/QuestInformation", i);
					// The byte passed is the entry's list position, the same value used for its
					// ZOrder.
					if (information != null)
						information.SetInformation(quest, Player.Instance.GetQuestRank(quest.Index), open, (byte)i);
					break;
				case QuestType.Tutorial_Beginning:
					PrologueInformation prologue = AddInformation<PrologueInformation>("UI/Camp/PrologueInformation", i);
					if (prologue != null)
						prologue.SetInformation(quest);
					break;
				case QuestType.BOSS_KILL:
				case QuestType.MANA_END:
					StoryInformation story = AddInformation<StoryInformation>("UI/Camp/StoryInformation", i);
					if (story != null)
						story.SetInformation(quest, Player.Instance.GetQuestRank(quest.Index), open);
					break;
				}
			}

			quests.ScrollToTop();
		}

		private T AddInformation<T>(string path, int order) where T : Component
		{
			GameObject prefab = ResourcesMgr.LoadResource(path) as GameObject;
			dfControl control = quests.AddPrefab(prefab);
			// ZOrder keeps the entries in list order inside the scroll panel.
			control.ZOrder = order;
			return control.GetComponent<T>();
		}

		public void NextDifficulty()
		{
			// The upper bound is the first level with no altar quests; other quest types do not
			// count toward it.
			if (SystemDataMgr.Instance.QuestMgr.GetQuestsList(QuestType.eQuest_Altar, difficulty + 1).Count == 0)
				return;

			++difficulty;
			SetList();
		}

		public void PreviousDifficulty()
		{
			if (difficulty <= 1)
				return;

			--difficulty;
			SetList();
		}

		/// <summary>
		/// 난이도를 끝까지 깨면 받는 보상을 본다.
		/// </summary>
		public void ViewDifficultyReward()
		{
			difficultyReward.Init(Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", difficulty)));
		}

		/// <summary>
		/// 퀘스트 안내를 연다 (QuestInformation 의 가이드 버튼)
		/// </summary>
		public void OnQuestGuide(SDataQuest quest)
		{
			guide.Init(quest);

			CampMgr.Instance.SetCloseAction(CloseGuide);
			CampMgr.Instance.Escape = CloseGuide;
		}

		public void CloseGuide()
		{
			guide.Close();

			CampMgr.Instance.SetCloseAction(null);
			CampMgr.Instance.Escape = null;
		}

		protected override void Clear()
		{
			guide.Clear();
			Util.AllRemoveChildControl(quests);

			base.Clear();
		}
	}
}
