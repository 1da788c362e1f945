/*
 * The request adds no fields; the answer returns one code string.
 */
namespace BMNet
{
	// PROTOCOL_DEVICE_CERT_CODE_REQ
	public class Req_DeviceCertCode : RequestBase
	{
	}

	// PROTOCOL_DEVICE_CERT_CODE_RES
	public class Res_DeviceCertCode : ResponseBase
	{
		public string code;
	}
}
