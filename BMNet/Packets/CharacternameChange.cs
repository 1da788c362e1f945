/*
 * Sends a new character name; the answer adds no fields of its own.
 */
namespace BMNet
{
	// PROTOCOL_CHARACTERNAME_CHANGE_REQ
	public class Req_CharacternameChange : RequestBase
	{
		public string character_name;
	}

	// PROTOCOL_CHARACTERNAME_CHANGE_RES
	public class Res_CharacternameChange : ResponseBase
	{
	}
}
