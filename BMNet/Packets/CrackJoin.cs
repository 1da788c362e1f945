/*
 * Joins a crack by index; the answer returns a crack list and the remaining bone.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CRACK_JOIN_REQ
	public class Req_CrackJoin : RequestBase
	{
		public int crack_index;
	}

	// PROTOCOL_CRACK_JOIN_RES
	public class Res_CrackJoin : ResponseBase
	{
		public List<CrackData> cracks_data;
		public int remain_bone;
	}
}
