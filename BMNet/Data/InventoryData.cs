/*
 * Holds every field of one inventory item as the answers return it, including bonus values and its
 * skill and socket lists.
 */
using System.Collections.Generic;

namespace BMNet
{
	public class InventoryData
	{
		public long inven_sn;
		public int item_index;
		public int item_type;
		public int item_count;
		public int get_item_count;
		public int item_exp;
		public int item_state;
		public bool is_lock;
		public int transcendence_level;
		public int transcendence_exp;
		public float bonusattack;
		public float bonusabnormal;
		public float bonuselement;
		/// <summary>
		/// Both lists start empty rather than null on a freshly built item, so code can add to them
		/// at once.
		/// </summary>
		public List<SkillData> items_skill = new List<SkillData>();
		public List<SocketData> items_socket = new List<SocketData>();

		// The light form of this item that requests carry (serial number, index and count).
		public ItemData ToItemData()
		{
			// Only inven_sn, item_index and item_count are copied. Type, exp, state, lock,
			// transcendence, bonuses, skills and sockets are all dropped, so the server gets just
			// the serial number, index and count.
			ItemData data = new ItemData();
			data.inven_sn = inven_sn;
			data.item_index = item_index;
			data.item_count = item_count;
			return data;
		}
	}
}
