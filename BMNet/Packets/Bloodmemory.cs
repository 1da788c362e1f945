/*
 * Asks for one blood memory index. The answer echoes bm_index and returns myrank together with the
 * ranks list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BLOODMEMORY_REQ
	public class Req_Bloodmemory : RequestBase
	{
		public int bm_index;
	}

	// PROTOCOL_BLOODMEMORY_RES
	public class Res_Bloodmemory : ResponseBase
	{
		public int bm_index;
		public BloodMemoryRankData myrank;
		public List<BloodMemoryRankData> ranks;
	}
}
