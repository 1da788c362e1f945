namespace BMNet
{
	// PROTOCOL_GET_ACHIEVE_LIST_REQ
	public class Req_GetAchieveList : RequestBase
	{
	}

	// PROTOCOL_GET_ACHIEVE_LIST_RES
	public class Res_GetAchieveList : ResponseBase
	{
	}
}
