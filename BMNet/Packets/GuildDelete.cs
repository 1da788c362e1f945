namespace BMNet
{
	// PROTOCOL_GUILD_DELETE_REQ
	public class Req_GuildDelete : RequestBase
	{
	}

	// PROTOCOL_GUILD_DELETE_RES
	public class Res_GuildDelete : ResponseBase
	{
	}
}
