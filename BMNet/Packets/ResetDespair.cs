/*
 * Empty request; the response returns only remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_RESET_DESPAIR_REQ
	public class Req_ResetDespair : RequestBase
	{
	}

	// PROTOCOL_RESET_DESPAIR_RES
	public class Res_ResetDespair : ResponseBase
	{
		public int remain_gem;
	}
}
