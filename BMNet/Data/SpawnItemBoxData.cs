/*
 * An item box spawn entry with only a uid, spawner type and drop list.
 */
using System.Collections.Generic;

namespace BMNet
{
	public class SpawnItemBoxData
	{
		public string uid;
		public SpawnerType spawner_type;
		public List<ItemData> drop_items;
	}
}
