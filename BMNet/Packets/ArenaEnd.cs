/*
 * Reports an arena result with its match type and achievement updates; the answer returns one item
 * as full InventoryData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_ARENA_END_REQ
	public class Req_ArenaEnd : RequestBase
	{
		public bool is_win;
		public MatchType match_type;
		public List<AchievementUpdateData> achieve_update_datas;
	}

	// PROTOCOL_ARENA_END_RES
	public class Res_ArenaEnd : ResponseBase
	{
		public InventoryData get_item;
	}
}
