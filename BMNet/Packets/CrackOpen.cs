/*
 * Opens a crack by index with an is_gem flag; the answer returns the crack list, one item and the
 * remaining gem.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_CRACK_OPEN_REQ
	public class Req_CrackOpen : RequestBase
	{
		public bool is_gem;
		public int crack_index;
	}

	// PROTOCOL_CRACK_OPEN_RES
	public class Res_CrackOpen : ResponseBase
	{
		public List<CrackData> cracks_data;
		public ItemData item_data;
		public int remain_gem;
	}
}
