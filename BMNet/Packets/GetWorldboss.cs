/*
 * Request picks a boss by boss_index; the response returns two byte grades, clear_count and
 * remain_free_level_down_sec.
 */
namespace BMNet
{
	// PROTOCOL_GET_WORLDBOSS_REQ
	public class Req_GetWorldboss : RequestBase
	{
		public int boss_index;
	}

	// PROTOCOL_GET_WORLDBOSS_RES
	public class Res_GetWorldboss : ResponseBase
	{
		public byte boss_grade;
		public byte boss_top_grade;
		public int clear_count;
		public int remain_free_level_down_sec;
	}
}
