/*
 * Request sends one byte, plunder_message; the response is empty.
 */
namespace BMNet
{
	// PROTOCOL_PLUNDER_MESSAGE_REQ
	public class Req_PlunderMessage : RequestBase
	{
		public byte plunder_message;
	}

	// PROTOCOL_PLUNDER_MESSAGE_RES
	public class Res_PlunderMessage : ResponseBase
	{
	}
}
