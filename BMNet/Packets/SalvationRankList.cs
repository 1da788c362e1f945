/*
 * Request sends a byte league_type, the same type GetSalvationList returns; the response returns
 * SalvationRankData entries.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_SALVATION_RANK_LIST_REQ
	public class Req_SalvationRankList : RequestBase
	{
		public byte league_type;
	}

	// PROTOCOL_SALVATION_RANK_LIST_RES
	public class Res_SalvationRankList : ResponseBase
	{
		public List<SalvationRankData> rank_list;
	}
}
