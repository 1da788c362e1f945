/*
 * The request adds no fields; the answer returns one buff, the remaining gem and an eco_expedition
 * int.
 */
namespace BMNet
{
	// PROTOCOL_ECO_BUFF_BUY_REQ
	public class Req_EcoBuffBuy : RequestBase
	{
	}

	// PROTOCOL_ECO_BUFF_BUY_RES
	public class Res_EcoBuffBuy : ResponseBase
	{
		public CharacterBuff character_buff;
		public int remain_gem;
		public int eco_expedition;
	}
}
