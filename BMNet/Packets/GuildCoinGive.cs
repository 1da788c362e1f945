/*
 * Request sends give_coin and trade_type as ints; the response returns the remaining gem, bone and
 * gold balances.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_COIN_GIVE_REQ
	public class Req_GuildCoinGive : RequestBase
	{
		public int give_coin;
		public int trade_type;
	}

	// PROTOCOL_GUILD_COIN_GIVE_RES
	public class Res_GuildCoinGive : ResponseBase
	{
		public int remain_gem;
		public int remain_bone;
		public int remain_gold;
	}
}
