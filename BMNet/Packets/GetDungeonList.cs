/*
 * Empty request; the response returns dungeon_list as DungeonListData entries, and a reply without
 * that key leaves it null.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DUNGEON_LIST_REQ
	public class Req_GetDungeonList : RequestBase
	{
	}

	// PROTOCOL_DUNGEON_LIST_RES
	public class Res_GetDungeonList : ResponseBase
	{
		public List<DungeonListData> dungeon_list;
	}
}
