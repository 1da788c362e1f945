/*
 * Sends a version string, a device uid and an int OS type; the answer returns file_url, isag and
 * udid.
 */
namespace BMNet
{
	// PROTOCOL_CHECK_VERSION_REQ
	public class Req_CheckVersion : RequestBase
	{
		public string version_string;
		public string device_uid;
		public int os_type_I0_A1;
	}

	// PROTOCOL_CHECK_VERSION_RES
	public class Res_CheckVersion : ResponseBase
	{
		public string file_url;
		public bool isag;
		public string udid;
	}
}
