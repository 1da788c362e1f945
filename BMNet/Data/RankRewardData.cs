/*
 * A reward count for one rank within one league type.
 */
namespace BMNet
{
	public class RankRewardData
	{
		public int league_type;
		public int rank;
		public int reward_count;
	}
}
