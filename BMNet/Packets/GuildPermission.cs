/*
 * Request pairs proc_type with a target_character_sn, as GuildGrade does; the response is empty.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_PERMISSION_REQ
	public class Req_GuildPermission : RequestBase
	{
		public int proc_type;
		public long target_character_sn;
	}

	// PROTOCOL_GUILD_PERMISSION_RES
	public class Res_GuildPermission : ResponseBase
	{
	}
}
