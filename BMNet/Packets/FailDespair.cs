/*
 * Sends achievement updates for a failed despair run; the answer returns them as
 * MyAchievementData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DESPAIR_QUEST_FAIL_REQ
	public class Req_FailDespair : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_DESPAIR_QUEST_FAIL_RES
	public class Res_FailDespair : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
	}
}
