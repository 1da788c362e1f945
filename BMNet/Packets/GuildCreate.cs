/*
 * Request sends guild_name, guild_info and an int emblem; the response returns only remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_CREATE_REQ
	public class Req_GuildCreate : RequestBase
	{
		public string guild_name;
		public string guild_info;
		public int emblem;
	}

	// PROTOCOL_GUILD_CREATE_RES
	public class Res_GuildCreate : ResponseBase
	{
		public int remain_gem;
	}
}
