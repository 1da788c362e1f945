/*
 * The request adds no fields; the answer carries remaining coin and a float seconds count.
 */
namespace BMNet
{
	// PROTOCOL_ARENA_DATA_REQ
	public class Req_ArenaData : RequestBase
	{
	}

	// PROTOCOL_ARENA_DATA_RES
	public class Res_ArenaData : ResponseBase
	{
		public int remain_coin;
		public float remain_sec;
	}
}
