// Stand-in for the game's server: the dungeon an account is playing, as the server keeps it (the other modes play a quest: AccountQuest.cs).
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
