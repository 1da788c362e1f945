/*
 * Request sends device_type and language_type as ints (device_type is a byte in Login), push_all,
 * push_night and reg_id; the response is empty.
 */
namespace BMNet
{
	// PROTOCOL_OPTION_CONTROL_REQ
	public class Req_OptionControl : RequestBase
	{
		public int device_type;
		public int language_type;
		public bool push_all;
		public bool push_night;
		public string reg_id;
	}

	// PROTOCOL_OPTION_CONTROL_RES
	public class Res_OptionControl : ResponseBase
	{
	}
}
