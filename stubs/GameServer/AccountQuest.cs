// Stand-in for the game's server: the quest an account is playing, as the server keeps it.
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
	public partial class Account
	{
		// The quest created last and not yet ended (index 0: none), and the drops its monsters carry.
		public int PlayingQuest;
		public int PlayingQuestLevel;
		public List<ItemData> PlayingDrops = new List<ItemData>();
		// The quest's revival potions left, and the revivals done in it.
		public int PlayingRevivePotions;
		public int PlayingRevivals;

		// The best rank the account cleared a quest's difficulty with (the lower the better, 0: not cleared).
		public void ClearQuest(int index, int level, byte rank)
		{
			MyQuestData quest = Quests.Find(q => q.quest_index == index);
			if (quest == null)
			{
				quest = new MyQuestData { quest_index = index, clear_rank_info = new List<QuestRankData>() };
				Quests.Add(quest);
			}
			QuestRankData cleared = quest.clear_rank_info.Find(r => r.quest_level == level);
			if (cleared == null)
				quest.clear_rank_info.Add(new QuestRankData { quest_level = (byte)level, clear_Rank = rank });
			else if (cleared.clear_Rank == 0 || rank < cleared.clear_Rank)
				cleared.clear_Rank = rank;
		}

		public bool ClearedQuest(int index, int level)
		{
			MyQuestData quest = Quests.Find(q => q.quest_index == index);
			return quest != null && quest.clear_rank_info.Exists(r => r.quest_level >= level && r.clear_Rank != 0);
		}
	}
}
