/*
 * Request sends AchievementUpdateData entries; the response returns MyAchievementData entries, the
 * same pairing the success packets use.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_UPDATE_ACHIEVE_REQ
	public class Req_UpdateAchieve : RequestBase
	{
		public List<AchievementUpdateData> update_datas;
	}

	// PROTOCOL_UPDATE_ACHIEVE_RES
	public class Res_UpdateAchieve : ResponseBase
	{
		public List<MyAchievementData> achieves;
	}
}
