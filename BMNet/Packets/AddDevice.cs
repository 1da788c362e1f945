/*
 * The request sends a code plus device and sns identifiers. Its device_type and sns_type are raw
 * bytes, not the DeviceType and SnsType enums.
 */
namespace BMNet
{
	// PROTOCOL_ADD_DEVICE_REQ
	public class Req_AddDevice : RequestBase
	{
		public string code;
		public byte device_type;
		public string device_uid;
		public string android_uid;
		public string sns_sn;
		public byte sns_type;
		public string sns_user_name;
	}

	// PROTOCOL_ADD_DEVICE_RES
	public class Res_AddDevice : ResponseBase
	{
	}
}
