/*
 * Empty request; the response returns a byte league_type, remain_season_end_sec, my_rank as a
 * SalvationRankData entry and a SalvationData list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_SALVATION_LIST_REQ
	public class Req_GetSalvationList : RequestBase
	{
	}

	// PROTOCOL_SALVATION_LIST_RES
	public class Res_GetSalvationList : ResponseBase
	{
		public byte league_type;
		public int remain_season_end_sec;
		public SalvationRankData my_rank;
		public List<SalvationData> salvation_data;
	}
}
