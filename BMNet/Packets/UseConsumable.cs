/*
 * Request sends use_type and trade_type as ints; the response returns return_type, remain_count,
 * remain_gold and remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_USECONSUMABLE_REQ
	public class Req_UseConsumable : RequestBase
	{
		public int use_type;
		public int trade_type;
	}

	// PROTOCOL_USECONSUMABLE_RES
	public class Res_UseConsumable : ResponseBase
	{
		public int return_type;
		public int remain_count;
		public int remain_gold;
		public int remain_gem;
	}
}
