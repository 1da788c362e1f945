/*
 * Request pairs proc_type with target_character_sn; the response has no fields of its own.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_GRADE_REQ
	public class Req_GuildGrade : RequestBase
	{
		public int proc_type;
		public long target_character_sn;
	}

	// PROTOCOL_GUILD_GRADE_RES
	public class Res_GuildGrade : ResponseBase
	{
	}
}
