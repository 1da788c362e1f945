/*
 * Sends achievement updates for a failed run; the answer returns entries in the MyAchievementData
 * shape of index, grade and count.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BLOODMEMORY_QUEST_FAIL_REQ
	public class Req_FailBloodmemory : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_BLOODMEMORY_QUEST_FAIL_RES
	public class Res_FailBloodmemory : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
	}
}
