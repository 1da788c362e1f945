/*
 * The request adds no fields; the answer lists cracks as CrackData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CRACK_LIST_REQ
	public class Req_CrackList : RequestBase
	{
	}

	// PROTOCOL_CRACK_LIST_RES
	public class Res_CrackList : ResponseBase
	{
		public List<CrackData> cracks_data;
	}
}
