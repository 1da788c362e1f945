/*
 * Asks for one league type as a byte; the answer lists DespairRankData entries.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DESPAIR_RANK_LIST_REQ
	public class Req_DespairRankList : RequestBase
	{
		public byte league_type;
	}

	// PROTOCOL_DESPAIR_RANK_LIST_RES
	public class Res_DespairRankList : ResponseBase
	{
		public List<DespairRankData> rank_list;
	}
}
