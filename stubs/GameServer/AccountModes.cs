// Stand-in for the game's server: the game mode an account is playing (dungeon, time crack, world boss, salvation, despair), as the server keeps it.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		// The dungeon created last and not yet ended (0: none), its grade, and its stages' quests.
		public int PlayingDungeon;
		public int PlayingDungeonLevel;
		public List<int> PlayingStages = new List<int>();
	}
}
