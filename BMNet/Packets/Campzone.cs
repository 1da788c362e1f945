/*
 * The request adds no fields; the answer lists character buffs and a free-buy countdown in
 * seconds.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CAMPZONE_REQ
	public class Req_Campzone : RequestBase
	{
	}

	// PROTOCOL_CAMPZONE_RES
	public class Res_Campzone : ResponseBase
	{
		public List<CharacterBuff> character_buff;
		public int freebuy_remind_sec;
	}
}
