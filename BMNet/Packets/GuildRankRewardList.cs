/*
 * Empty request; the response returns list, a list of GuildRewardListData entries.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_RANK_REWARD_LIST_REQ
	public class Req_GuildRankRewardList : RequestBase
	{
	}

	// PROTOCOL_GUILD_RANK_REWARD_LIST_RES
	public class Res_GuildRankRewardList : ResponseBase
	{
		public List<GuildRewardListData> list;
	}
}
