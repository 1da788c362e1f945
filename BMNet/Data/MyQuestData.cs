/*
 * A quest index with its clear ranks, held as a list of QuestRankData.
 */
using System.Collections.Generic;

namespace BMNet
{
	public class MyQuestData
	{
		public int quest_index;
		public List<QuestRankData> clear_rank_info;
	}
}
