/*
 * Sends achievement updates. Besides returning them, the answer carries the rank, fame gained, an
 * item index, a character name, the isbloodyDay and issalvationsseasonend flags, and the salvation
 * participant list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_SALVATION_QUEST_FAIL_REQ
	public class Req_FailSalvation : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_SALVATION_QUEST_FAIL_RES
	public class Res_FailSalvation : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
		public int my_rank;
		public bool isbloodyDay;
		public int item_index;
		public string character_name;
		public int get_fame;
		public bool issalvationsseasonend;
		public List<SalvationData> salvation_data;
	}
}
