/*
 * One member's reward row; is_get_reward is an int, not a bool.
 */
namespace BMNet
{
	public class GuildRewardListData
	{
		public long character_sn;
		public string character_name;
		public int character_lev;
		public int contribution;
		public int reward_gem;
		public int is_get_reward;
	}
}
