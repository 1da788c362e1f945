/*
 * Sends achievement updates for a failed world boss fight; the answer returns them as
 * MyAchievementData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_WORLDBOSS_QUEST_FAIL_REQ
	public class Req_FailWorldboss : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_WORLDBOSS_QUEST_FAIL_RES
	public class Res_FailWorldboss : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
	}
}
