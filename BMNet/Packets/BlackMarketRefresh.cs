/*
 * The request adds no fields; the answer returns only the remaining gem count.
 */
namespace BMNet
{
	// PROTOCOL_BLACK_MARKET_REFRESH_REQ
	public class Req_BlackMarketRefresh : RequestBase
	{
	}

	// PROTOCOL_BLACK_MARKET_REFRESH_RES
	public class Res_BlackMarketRefresh : ResponseBase
	{
		public int remaind_gem;
	}
}
