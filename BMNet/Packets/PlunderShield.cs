/*
 * Request sends expedition_index and item_index; the response returns the expedition as
 * ExpeditionInfo and remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_PLUNDER_SHIELD_REQ
	public class Req_PlunderShield : RequestBase
	{
		public int expedition_index;
		public int item_index;
	}

	// PROTOCOL_PLUNDER_SHIELD_RES
	public class Res_PlunderShield : ResponseBase
	{
		public ExpeditionInfo expedition;
		public int remain_gem;
	}
}
