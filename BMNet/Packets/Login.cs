/*
 * Request sends a byte device_type, the strings android_uid, sns_sn and sns_user_name, a byte
 * sns_type and the bool jailbreak; the response returns character_sn.
 */
namespace BMNet
{
	// PROTOCOL_LOGIN_REQ
	public class Req_Login : RequestBase
	{
		public byte device_type;
		public string android_uid;
		public string sns_sn;
		public byte sns_type;
		public string sns_user_name;
		public bool jailbreak;
	}

	// PROTOCOL_LOGIN_RES
	public class Res_Login : ResponseBase
	{
		public long character_sn;
	}
}
