/*
 * Sends a crack index; the answer returns only the crack list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CRACK_SHARE_DEL_REQ
	public class Req_CrackShareDel : RequestBase
	{
		public int crack_index;
	}

	// PROTOCOL_CRACK_SHARE_DEL_RES
	public class Res_CrackShareDel : ResponseBase
	{
		public List<CrackData> cracks_data;
	}
}
