/*
 * Request sends achievement updates and the bool array quest; the response returns achievements,
 * get_count, isplunder, defender_character_name and the four fields PlunderAttackerEnd returns. A
 * null quest array goes out as JSON null, not as an empty array.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_PLUNDER_SUCCESS_REQ
	public class Req_PlunderSuccess : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
		public bool[] quest;
	}

	// PROTOCOL_PLUNDER_SUCCESS_RES
	public class Res_PlunderSuccess : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int expedition_index;
		public int expedition_level;
		public int remain_count;
		public InventoryData get_item;
		public bool isplunder;
		public string defender_character_name;
		public int get_count;
	}
}
