/*
 * An item's serial number, index and count, filled by InventoryData.ToItemData and used in many
 * request and answer lists.
 */
namespace BMNet
{
	public class ItemData
	{
		public long inven_sn;
		public int item_index;
		public int item_count;
	}
}
