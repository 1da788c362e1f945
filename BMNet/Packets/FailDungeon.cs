/*
 * Sends achievement updates for a failed dungeon; the answer returns them as MyAchievementData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DUNGEON_QUEST_FAIL_REQ
	public class Req_FailDungeon : RequestBase
	{
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_DUNGEON_QUEST_FAIL_RES
	public class Res_FailDungeon : ResponseBase
	{
		public List<MyAchievementData> achieve_update_datas;
	}
}
