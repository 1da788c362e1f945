/*
 * Sends the main item as full InventoryData, the materials as ItemData and an int type. The answer
 * returns the resulting item, the materials and the remaining gem.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BONUS_PASSIVE_UPGRADE_REQ
	public class Req_BonusPassiveUpgrade : RequestBase
	{
		public InventoryData item_main;
		public List<ItemData> item_material;
		public int type;
	}

	// PROTOCOL_BONUS_PASSIVE_UPGRADE_RES
	public class Res_BonusPassiveUpgrade : ResponseBase
	{
		public InventoryData item_result;
		public List<ItemData> item_material;
		public int remain_gem;
	}
}
