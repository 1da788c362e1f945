/*
 * Empty request; the response returns the quest entries as one MyQuestData list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GET_MY_QUEST_LIST_REQ
	public class Req_GetMyQuestList : RequestBase
	{
	}

	// PROTOCOL_GET_MY_QUEST_LIST_RES
	public class Res_GetMyQuestList : ResponseBase
	{
		public List<MyQuestData> quest_info;
	}
}
