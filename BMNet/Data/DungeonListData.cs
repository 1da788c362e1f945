/*
 * A dungeon index with its remaining time and try count.
 */
namespace BMNet
{
	public class DungeonListData
	{
		public int dungeon_index;
		public int dungeon_remain_time;
		public int dungeon_try_count;
	}
}
