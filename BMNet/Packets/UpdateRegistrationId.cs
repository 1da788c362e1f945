/*
 * Request sends a byte device_type and reg_id, which OptionControl also carries; the response is
 * empty.
 */
namespace BMNet
{
	// PROTOCOL_UPDATE_REGISTRATION_ID_REQ
	public class Req_UpdateRegistrationId : RequestBase
	{
		public byte device_type;
		public string reg_id;
	}

	// PROTOCOL_UPDATE_REGISTRATION_ID_RES
	public class Res_UpdateRegistrationId : ResponseBase
	{
	}
}
