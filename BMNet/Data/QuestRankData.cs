/*
 * A quest level and its clear rank, both bytes, listed in MyQuestData.clear_rank_info.
 */
namespace BMNet
{
	public class QuestRankData
	{
		public byte quest_level;
		public byte clear_Rank;
	}
}
