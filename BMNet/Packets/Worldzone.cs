namespace BMNet
{
	// PROTOCOL_WORLDZONE_REQ
	public class Req_Worldzone : RequestBase
	{
	}

	// PROTOCOL_WORLDZONE_RES
	public class Res_Worldzone : ResponseBase
	{
		public bool issalvationsseasonend;
		public int eco_expedition;
	}
}
