/*
 * The answer has only the echoed bm_index and the ranks list, with no myrank field, unlike
 * Res_Bloodmemory.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BLOODMEMORY_RANK_LIST_REQ
	public class Req_BloodmemoryRankList : RequestBase
	{
		public int bm_index;
	}

	// PROTOCOL_BLOODMEMORY_RANK_LIST_RES
	public class Res_BloodmemoryRankList : ResponseBase
	{
		public int bm_index;
		public List<BloodMemoryRankData> ranks;
	}
}
