/*
 * Empty request; the response returns a list of InventoryData with two ints, presetslot_count and
 * inven_index.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GET_INVENTORY_DATAS_REQ
	public class Req_GetInventoryData : RequestBase
	{
	}

	// PROTOCOL_GET_INVENTORY_DATAS_RES
	public class Res_GetInventoryData : ResponseBase
	{
		public List<InventoryData> inven_data;
		public int presetslot_count;
		public int inven_index;
	}
}
