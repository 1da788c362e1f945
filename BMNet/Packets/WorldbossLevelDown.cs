/*
 * Request sends boss_index; the response returns a byte boss_grade, clear_count,
 * remain_free_grade_down_sec and remain_gem, close to GetWorldboss, whose timer is named
 * remain_free_level_down_sec.
 */
namespace BMNet
{
	// PROTOCOL_WORLDBOSS_LEVELDOWN_REQ
	public class Req_WorldbossLevelDown : RequestBase
	{
		public int boss_index;
	}

	// PROTOCOL_WORLDBOSS_LEVELDOWN_RES
	public class Res_WorldbossLevelDown : ResponseBase
	{
		public byte boss_grade;
		public int clear_count;
		public int remain_free_grade_down_sec;
		public int remain_gem;
	}
}
