/*
 * Pairs an item type with an item index, nothing more.
 */
namespace BMNet
{
	public class EquippedItem
	{
		public int item_type;
		public int item_index;
	}
}
