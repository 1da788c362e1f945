/*
 * Empty request; the response returns item_list, a list of InventoryData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_TUTORIAL_REQ
	public class Req_TutorialStart : RequestBase
	{
	}

	// PROTOCOL_TUTORIAL_RES
	public class Res_TutorialStart : ResponseBase
	{
		public List<InventoryData> item_list;
	}
}
