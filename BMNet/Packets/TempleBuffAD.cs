/*
 * Empty request; the response returns character_buff as CharacterBuff and task as ExpeditionInfo.
 */
namespace BMNet
{
	// PROTOCOL_TEMPLE_BUFF_AD_REQ
	public class Req_TempleBuffAD : RequestBase
	{
	}

	// PROTOCOL_TEMPLE_BUFF_AD_RES
	public class Res_TempleBuffAD : ResponseBase
	{
		public CharacterBuff character_buff;
		public ExpeditionInfo task;
	}
}
