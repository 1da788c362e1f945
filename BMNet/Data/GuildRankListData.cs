/*
 * One guild's entry in a guild ranking, with fame, level and member count.
 */
namespace BMNet
{
	public class GuildRankListData
	{
		public int rank_no;
		public int emblem;
		public string guild_name;
		public string master_name;
		public int guild_fame;
		public int guild_lev;
		public int member_count;
	}
}
