/*
 * Request reports three add_reward ints, achievement updates, dropped items, isdamage,
 * summonedCompanions, recovery_use_count and the bool array quest; the response returns
 * achievements, clear_rank, gold and exp pairs, level_up_type, boss_index and boss_level,
 * shop_index, item lists and the remaining gold and exp.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_WORLDBOSS_QUEST_SUCCESS_REQ
	public class Req_SuccessWorldboss : RequestBase
	{
		public int add_reward_gold;
		public int add_reward_item;
		public int add_reward_exp;
		public List<AchievementUpdateData> achieve_update_datas;
		public List<ItemData> items_drop;
		public bool isdamage;
		public List<long> summonedCompanions;
		public int recovery_use_count;
		public bool[] quest;
	}

	// PROTOCOL_WORLDBOSS_QUEST_SUCCESS_RES
	public class Res_SuccessWorldboss : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int clear_rank;
		public int get_gold;
		public int reward_gold;
		public long get_exp;
		public long reward_exp;
		public int level_up_type;
		public int boss_index;
		/// <summary>
		/// boss_level is an int here but a byte in the guild raid packets.
		/// </summary>
		public int boss_level;
		public int shop_index;
		public List<InventoryData> total_remain_items;
		public List<ItemData> get_items_drop;
		public List<ItemData> get_quest_Items;
		public int remain_gold;
		public long remain_exp;
	}
}
