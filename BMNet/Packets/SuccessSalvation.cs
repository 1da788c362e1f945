/*
 * Request sends add_reward_exp, achievement updates and the bool array quest; the response returns
 * achievements, my_rank, isbloodyDay, item_index, character_name, exp and fame pairs, shop_index,
 * issalvationsseasonend, a SalvationData list and remain_exp.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_SALVATION_QUEST_SUCCESS_REQ
	public class Req_SuccessSalvation : RequestBase
	{
		public int add_reward_exp;
		public List<AchievementUpdateData> achieve_update_datas;
		public bool[] quest;
	}

	// PROTOCOL_SALVATION_QUEST_SUCCESS_RES
	public class Res_SuccessSalvation : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int my_rank;
		public bool isbloodyDay;
		public int item_index;
		public string character_name;
		public long get_exp;
		public long reward_exp;
		public int get_fame;
		public int reward_fame;
		public int shop_index;
		public bool issalvationsseasonend;
		public List<SalvationData> salvation_data;
		public long remain_exp;
	}
}
