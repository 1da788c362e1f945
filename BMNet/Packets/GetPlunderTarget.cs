/*
 * Request picks an expedition by expedition_index; the response returns PlunderTarget entries, one
 * ExpeditionInfo and the remaining gold and bone.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GET_PLUNDER_TARGET_REQ
	public class Req_GetPlunderTarget : RequestBase
	{
		public int expedition_index;
	}

	// PROTOCOL_GET_PLUNDER_TARGET_RES
	public class Res_GetPlunderTarget : ResponseBase
	{
		public List<PlunderTarget> target_list;
		public ExpeditionInfo expedition;
		public int remain_gold;
		public int remain_bone;
	}
}
