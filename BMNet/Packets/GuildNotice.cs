/*
 * Request sends text_value with an int proc_type; the response carries no fields of its own.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_NOTICE_REQ
	public class Req_GuildNotice : RequestBase
	{
		public string text_value;
		public int proc_type;
	}

	// PROTOCOL_GUILD_NOTICE_RES
	public class Res_GuildNotice : ResponseBase
	{
	}
}
