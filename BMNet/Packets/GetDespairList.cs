/*
 * Empty request; the response returns five int values and one float, remaind_sec.
 */
namespace BMNet
{
	// PROTOCOL_DISPAIR_LIST_REQ
	public class Req_GetDespairList : RequestBase
	{
	}

	// PROTOCOL_DISPAIR_LIST_RES
	public class Res_GetDespairList : ResponseBase
	{
		public int floor_status;
		public int soul_point;
		public int try_count;
		public int league_type;
		public float remaind_sec;
		public int my_rank;
	}
}
