/*
 * Groups the spawn lists of one dungeon, and Res_CreateDungeon answers with a list of these; each
 * list is null until filled.
 */
using System.Collections.Generic;

namespace BMNet
{
	public class DungeonInfoData
	{
		public List<SpawnItemBoxData> item_data;
		public List<SpawnObjectData> object_data;
		public List<SpawnMonsterData> monster_data;
		public List<SpawnBossData> boss_data;
	}
}
