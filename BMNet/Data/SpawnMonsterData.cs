/*
 * A monster spawn entry with its index and drop items.
 */
using System.Collections.Generic;

namespace BMNet
{
	public class SpawnMonsterData
	{
		public string uid;
		public SpawnerType spawner_type;
		public int index;
		public List<ItemData> drop_items;
	}
}
