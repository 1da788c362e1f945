/*
 * Request reports helper damage entries, attack_damage, achievement updates and dropped items; the
 * response returns achievements, total_damage and total_remain_items. Both sides name their list
 * achieve_update_datas, but the element types differ.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_FINISH_REQ
	public class Req_GuildRaidBossFinish : RequestBase
	{
		public List<GuildBossDamageData> helper;
		public int attack_damage;
		public List<AchievementUpdateData> achieve_update_datas;
		public List<ItemData> items_drop;
	}

	// PROTOCOL_GUILD_RAIDBOSS_FINISH_RES
	public class Res_GuildRaidBossFinish : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int total_damage;
		public List<InventoryData> total_remain_items;
	}
}
