/*
 * A boss spawn entry with a drop list and three separately held part items.
 */
using System.Collections.Generic;

namespace BMNet
{
	public class SpawnBossData
	{
		public string uid;
		public SpawnerType spawner_type;
		public int index;
		public List<ItemData> drop_items;
		public ItemData parts1_item;
		public ItemData parts2_item;
		public ItemData parts3_item;
	}
}
