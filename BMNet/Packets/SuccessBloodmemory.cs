/*
 * Request reports achievement updates, dropped items, play_time_sec as a float and the bool array
 * quest; the response returns achievements, rank, get_gold, remain_gold and total_remain_items.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BLOODMEMORY_QUEST_SUCCESS_REQ
	public class Req_SuccessBloodmemory : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
		public List<ItemData> items_drop;
		public float play_time_sec;
		public bool[] quest;
	}

	// PROTOCOL_BLOODMEMORY_QUEST_SUCCESS_RES
	public class Res_SuccessBloodmemory : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int rank;
		public int get_gold;
		public int remain_gold;
		public List<InventoryData> total_remain_items;
	}
}
