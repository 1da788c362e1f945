/*
 * Request reports despair_index, despair_level, add_reward gold, exp and item, achievement updates
 * and clear_rank; the response returns achievements, get and reward pairs for gold and exp,
 * shop_index, remaining gold and exp, and total_remain_items.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DESPAIR_QUEST_SUCCESS_REQ
	public class Req_SuccessDespair : RequestBase
	{
		public int despair_index;
		public int despair_level;
		public int add_reward_gold;
		public int add_reward_exp;
		public int add_reward_item;
		public List<AchievementUpdateData> achieve_update_datas;
		public int clear_rank;
	}

	// PROTOCOL_DESPAIR_QUEST_SUCCESS_RES
	public class Res_SuccessDespair : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int get_gold;
		public int reward_gold;
		public long get_exp;
		public long reward_exp;
		public int shop_index;
		public int remain_gold;
		public long remain_exp;
		public List<InventoryData> total_remain_items;
	}
}
