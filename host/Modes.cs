using System;
using System.Collections.Generic;
using BMNet;

namespace Ire.Host
{
	/// <summary>
	/// What the level of each game mode holds beyond the normal quest's: the mode's manager and HUD, chosen by the
	/// create answer the camp received (GameMgr.response), and the monsters of that answer the level's key groups stand for.
	/// </summary>
	public static class Modes
	{
		/// <summary>The manager of the mode whose create answer that is.</summary>
		public static Type Manager(object answer)
		{
			if (answer is Res_CreateDungeon)
				return typeof(DungeonMgr);
			return typeof(NormalQuestMgr);
		}

		/// <summary>The HUD of the mode whose create answer that is.</summary>
		public static Type Hud(object answer)
		{
			if (answer is Res_CreateDungeon)
				return typeof(DungeonHUD);
			return typeof(QuestHUD);
		}

		/// <summary>The monsters of the create answer in the stage being played.</summary>
		public static List<SpawnMonsterData> Monsters(object answer)
		{
			var quest = answer as Res_CreateQuest;
			if (quest != null)
				return quest.monster_data;
			var dungeon = answer as Res_CreateDungeon;
			if (dungeon != null)
				return dungeon.dungeonData[dungeon.dungeonData.Count - DungeonMgr.dungeon_queue.Count - 1].monster_data;
			return new List<SpawnMonsterData>();
		}
	}
}
