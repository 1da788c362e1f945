/*
 * Sends an int use type and trade type; the answer returns a return type, the remaining count and
 * the remaining gem.
 */
namespace BMNet
{
	// PROTOCOL_DESPAIR_USECONSUMABLE_REQ
	public class Req_DespairUseConsumable : RequestBase
	{
		public int use_type;
		public int trade_type;
	}

	// PROTOCOL_DESPAIR_USECONSUMABLE_RES
	public class Res_DespairUseConsumable : ResponseBase
	{
		public int return_type;
		public int remain_count;
		public int remain_gem;
	}
}
