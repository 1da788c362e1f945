/*
 * Empty request; the response returns issalvationsseasonend, which SuccessSalvation also returns,
 * eco_expedition, ExpeditionInfo and WorldBossDataRow lists, and four ints: bm_index, bm_status,
 * bm_remain_sec and bloodyday_remain_sec.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_WORLDZONE_REQ
	public class Req_Worldzone : RequestBase
	{
	}

	// PROTOCOL_WORLDZONE_RES
	public class Res_Worldzone : ResponseBase
	{
		public bool issalvationsseasonend;
		public int eco_expedition;
		public List<ExpeditionInfo> expedition_list;
		public List<WorldBossDataRow> worldboss_list;
		public int bm_index;
		public int bm_status;
		public int bm_remain_sec;
		public int bloodyday_remain_sec;
	}
}
