/*
 * Request sends expedition_index; the response returns its own expedition_index with
 * expedition_level, remain_count and get_item as InventoryData.
 */
namespace BMNet
{
	// PROTOCOL_PLUNDER_ATTACKER_END_REQ
	public class Req_PlunderAttackerEnd : RequestBase
	{
		public int expedition_index;
	}

	// PROTOCOL_PLUNDER_ATTACKER_END_RES
	public class Res_PlunderAttackerEnd : ResponseBase
	{
		public int expedition_index;
		public int expedition_level;
		public int remain_count;
		public InventoryData get_item;
	}
}
