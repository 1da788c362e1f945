/*
 * One salvation ranking entry with total points, loop count and win and lose counts.
 */
namespace BMNet
{
	public class SalvationRankData
	{
		public int rank;
		public long character_sn;
		public string character_name;
		public string guild_name;
		public int guild_emblem;
		public int total_point;
		public int loop_count;
		public int win_count;
		public int lose_count;
		public bool iswin;
	}
}
