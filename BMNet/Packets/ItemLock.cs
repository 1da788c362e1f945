/*
 * Request sets islock on one item named by inven_sn; the response is empty.
 */
namespace BMNet
{
	// PROTOCOL_ITEM_LOCK_REQ
	public class Req_ItemLock : RequestBase
	{
		public long inven_sn;
		public bool islock;
	}

	// PROTOCOL_ITEM_LOCK_RES
	public class Res_ItemLock : ResponseBase
	{
	}
}
