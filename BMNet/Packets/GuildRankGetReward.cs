/*
 * Empty request; the response returns only remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_RANK_GET_REWARD_REQ
	public class Req_GuildRankGetReward : RequestBase
	{
	}

	// PROTOCOL_GUILD_RANK_GET_REWARD_RES
	public class Res_GuildRankGetReward : ResponseBase
	{
		public int remain_gem;
	}
}
