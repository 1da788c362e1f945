/*
 * Request reports dungeon_index, dungeon_level, four add_reward ints, achievement updates,
 * isdamage, dropped items, recovery_use_count and the bool array quest; the response returns
 * achievements, clear_rank, gold and exp pairs, get_items_drop and the remaining gold, exp and
 * bone.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DUNGEON_QUEST_SUCCESS_REQ
	public class Req_SuccessDungeon : RequestBase
	{
		public int dungeon_index;
		public int dungeon_level;
		public int add_reward_bone;
		public int add_reward_gold;
		public int add_reward_exp;
		public int add_reward_item;
		public List<AchievementUpdateData> achieve_update_datas;
		public bool isdamage;
		public List<ItemData> items_drop;
		public int recovery_use_count;
		public bool[] quest;
	}

	// PROTOCOL_DUNGEON_QUEST_SUCCESS_RES
	public class Res_SuccessDungeon : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int clear_rank;
		public int get_gold;
		public int reward_gold;
		/// <summary>
		/// Exp values are long here, while gold and bone stay int.
		/// </summary>
		public long get_exp;
		public long reward_exp;
		public List<InventoryData> get_items_drop;
		public int remain_gold;
		public long remain_exp;
		public int remain_bone;
	}
}
