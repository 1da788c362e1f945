/*
 * Request sends target_character_sn and proc_type; the response carries no fields of its own.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_QUIT_REQ
	public class Req_GuildQuit : RequestBase
	{
		public long target_character_sn;
		public int proc_type;
	}

	// PROTOCOL_GUILD_QUIT_RES
	public class Res_GuildQuit : ResponseBase
	{
	}
}
