/*
 * Fetches the black market rows, with a flag to refresh them; the answer adds a float remaind_sec
 * timer.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BLACK_MARKET_LIST_REQ
	public class Req_BlackMarketList : RequestBase
	{
		public bool is_refresh_market_list;
	}

	// PROTOCOL_BLACK_MARKET_LIST_RES
	public class Res_BlackMarketList : ResponseBase
	{
		public float remaind_sec;
		public List<BlackMarketDataRow> data;
	}
}
