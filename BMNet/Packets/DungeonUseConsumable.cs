/*
 * Has the same request fields as DespairUseConsumable; the answer returns only the remaining gem
 * and count.
 */
namespace BMNet
{
	// PROTOCOL_DUNGEON_USECONSUMABLE_REQ
	public class Req_DungeonUseConsumable : RequestBase
	{
		public int trade_type;
		public int use_type;
	}

	// PROTOCOL_DUNGEON_USECONSUMABLE_RES
	public class Res_DungeonUseConsumable : ResponseBase
	{
		public int remain_gem;
		public int remain_count;
	}
}
