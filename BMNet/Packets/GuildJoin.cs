/*
 * Request names a guild by its int guild_sn; the response is empty.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_JOIN_REQ
	public class Req_GuildJoin : RequestBase
	{
		public int guild_sn;
	}

	// PROTOCOL_GUILD_JOIN_RES
	public class Res_GuildJoin : ResponseBase
	{
	}
}
