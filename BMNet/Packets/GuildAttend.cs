/*
 * Empty request; the response returns one int, contribution.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_ATTEND_REQ
	public class Req_GuildAttend : RequestBase
	{
	}

	// PROTOCOL_GUILD_ATTEND_RES
	public class Res_GuildAttend : ResponseBase
	{
		public int contribution;
	}
}
