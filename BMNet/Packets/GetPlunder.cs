/*
 * Empty request; the response returns one byte, plunder_massage, and a list of ExpeditionInfo.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GET_PLUNDER_REQ
	public class Req_GetPlunder : RequestBase
	{
	}

	// PROTOCOL_GET_PLUNDER_RES
	public class Res_GetPlunder : ResponseBase
	{
		public byte plunder_massage;
		public List<ExpeditionInfo> plunder;
	}
}
