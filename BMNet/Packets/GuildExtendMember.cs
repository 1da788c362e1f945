namespace BMNet
{
	// PROTOCOL_GUILD_EXTENDMEMBER_REQ
	public class Req_GuildExtendMember : RequestBase
	{
	}

	// PROTOCOL_GUILD_EXTENDMEMBER_RES
	public class Res_GuildExtendMember : ResponseBase
	{
	}
}
