/*
 * Request names one guild post by a long post_sn; the response is empty.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_POST_GET_REQ
	public class Req_GuildPostGet : RequestBase
	{
		public long post_sn;
	}

	// PROTOCOL_GUILD_POST_GET_RES
	public class Res_GuildPostGet : ResponseBase
	{
	}
}
