/*
 * Request sends achievement updates as AchievementUpdateData; the response returns
 * MyAchievementData under the same key, achieve_update_datas.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_PLUNDER_FAIL_REQ
	public class Req_PlunderFail : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_PLUNDER_FAIL_RES
	public class Res_PlunderFail : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
	}
}
