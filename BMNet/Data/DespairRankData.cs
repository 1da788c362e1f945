/*
 * One entry of Res_DespairRankList.rank_list, with rank, character, guild, last floor and soul
 * points.
 */
namespace BMNet
{
	public class DespairRankData
	{
		public int rank_no;
		public long character_sn;
		public string character_name;
		public string guild_name;
		public int guild_emblem;
		public int last_floor;
		public int soul_point;
	}
}
