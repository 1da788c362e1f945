namespace BMNet
{
	// PROTOCOL_MACRO_CHECK_FAIL_REQ
	public class Req_MacroCheckFail : RequestBase
	{
	}

	// PROTOCOL_MACRO_CHECK_FAIL_RES
	public class Res_MacroCheckFail : ResponseBase
	{
	}
}
