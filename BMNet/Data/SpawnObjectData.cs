/*
 * An object spawn entry with uid, spawner type and index, and no drops.
 */
namespace BMNet
{
	public class SpawnObjectData
	{
		public string uid;
		public SpawnerType spawner_type;
		public int index;
	}
}
