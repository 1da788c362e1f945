/*
 * Empty request; the response returns item_list, a list of InventoryData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_LEVEL_REWARD_REQ
	public class Req_GuildLevelReward : RequestBase
	{
	}

	// PROTOCOL_GUILD_LEVEL_REWARD_RES
	public class Res_GuildLevelReward : ResponseBase
	{
		public List<InventoryData> item_list;
	}
}
