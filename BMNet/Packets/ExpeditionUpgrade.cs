/*
 * Upgrades an expedition with pay_type as a raw byte, not a TradeType. The answer has
 * Res_ExpeditionEnd's fields plus the remaining gem.
 */
namespace BMNet
{
	// PROTOCOL_EXPEDITION_UPGRADE_REQ
	public class Req_ExpeditionUpgrade : RequestBase
	{
		public int expedition_index;
		public byte pay_type;
	}

	// PROTOCOL_EXPEDITION_UPGRADE_RES
	public class Res_ExpeditionUpgrade : ResponseBase
	{
		public ExpeditionInfo task;
		public CharacterBuff get_buff;
		public InventoryData get_item;
		public int remain_gold;
		public int remain_gem;
		public int remain_bone;
	}
}
