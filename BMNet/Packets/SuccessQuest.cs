/*
 * Request reports four add_reward ints, achievement updates, dropped items, isdamage,
 * recovery_use_count, the bool array quest and comrade combat data; the response returns
 * achievements, clear_rank, gold, exp and bone pairs, shop and tutorial indexes, four item lists
 * and remaining balances.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_QUEST_SUCCESS_REQ
	public class Req_SuccessQuest : RequestBase
	{
		public int add_reward_bone;
		public int add_reward_gold;
		public int add_reward_exp;
		public int add_reward_item;
		public List<AchievementUpdateData> achieve_update_datas;
		public List<ItemData> items_drop;
		public bool isdamage;
		/// <summary>
		/// Unlike the snake_case keys, killedCorrupts and summonedCompanions go out in camelCase
		/// exactly as written, each as a JSON array of longs.
		/// </summary>
		public List<long> killedCorrupts;
		public List<long> summonedCompanions;
		public int recovery_use_count;
		public bool[] quest;
		public List<ComradeCombatData> comrade_combat_datas;
	}

	// PROTOCOL_QUEST_SUCCESS_RES
	public class Res_SuccessQuest : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int clear_rank;
		public int get_gold;
		public int reward_gold;
		public long get_exp;
		public long reward_exp;
		public int get_bone;
		public int reward_bone;
		public int shop_index;
		public int tutorial_index;
		public List<InventoryData> total_remain_items;
		/// <summary>
		/// Three separate ItemData lists; any key left out of the reply stays null.
		/// </summary>
		public List<ItemData> get_items_drop;
		public List<ItemData> get_quest_Items;
		public List<ItemData> get_first_clear_item;
		public int remain_gold;
		public long remain_exp;
		public int remain_bone;
	}
}
