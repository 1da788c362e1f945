/*
 * Names one item by inven_sn; the answer returns that item in full with the remaining gem.
 */
namespace BMNet
{
	// PROTOCOL_CAHNGE_ITEM_SKILL_REQ
	public class Req_ChangeItemSkill : RequestBase
	{
		public long inven_sn;
	}

	// PROTOCOL_CAHNGE_ITEM_SKILL_RES
	public class Res_ChangeItemSkill : ResponseBase
	{
		public InventoryData item_info;
		public int remain_gem;
	}
}
