/*
 * Request sends one bool, status; the response has no fields of its own.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_JOINSTATUS_REQ
	public class Req_GuildJoinStauts : RequestBase
	{
		public bool status;
	}

	// PROTOCOL_GUILD_JOINSTATUS_RES
	public class Res_GuildJoinStauts : ResponseBase
	{
	}
}
