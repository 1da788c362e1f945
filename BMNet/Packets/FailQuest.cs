/*
 * Sends achievement updates and per-comrade combat data; the answer returns only achievement data.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_QUEST_FAIL_REQ
	public class Req_FailQuest : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
		public List<ComradeCombatData> comrade_combat_datas;
	}

	// PROTOCOL_QUEST_FAIL_RES
	public class Res_FailQuest : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
	}
}
