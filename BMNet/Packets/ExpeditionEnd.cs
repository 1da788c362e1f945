/*
 * Ends an expedition by index. The answer returns its state, a buff, an item, and the remaining
 * gold and bone.
 */
namespace BMNet
{
	// PROTOCOL_EXPEDITION_END_REQ
	public class Req_ExpeditionEnd : RequestBase
	{
		public int index;
	}

	// PROTOCOL_EXPEDITION_END_RES
	public class Res_ExpeditionEnd : ResponseBase
	{
		public ExpeditionInfo task;
		public CharacterBuff get_buff;
		public InventoryData get_item;
		public int remain_gold;
		public int remain_bone;
	}
}
