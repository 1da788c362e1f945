/*
 * Request names a character by its long character_sn; the response returns one OtherCharacterData.
 */
namespace BMNet
{
	// PROTOCOL_FRIEND_INFO_REQ
	public class Req_GetOtherCharacterData : RequestBase
	{
		public long character_sn;
	}

	// PROTOCOL_FRIEND_INFO_RES
	public class Res_GetOtherCharacterData : ResponseBase
	{
		public OtherCharacterData character_data;
	}
}
