/*
 * Request picks a boss by boss_index and a byte boss_level; the response returns one
 * InventoryData, reward_item.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_REWARD_REQ
	public class Req_GuildRaidReward : RequestBase
	{
		public int boss_index;
		public byte boss_level;
	}

	// PROTOCOL_GUILD_RAIDBOSS_REWARD_RES
	public class Res_GuildRaidReward : ResponseBase
	{
		public InventoryData reward_item;
	}
}
