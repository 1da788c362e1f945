/*
 * Sends achievement updates for a failed crack; the answer returns them as MyAchievementData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CRACK_QUEST_FAIL_REQ
	public class Req_FailCrack : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_CRACK_QUEST_FAIL_RES
	public class Res_FailCrack : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
	}
}
