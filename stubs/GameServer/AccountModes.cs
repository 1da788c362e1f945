// Stand-in for the game's server: the dungeon an account is playing, when its time cracks close, and its blood memory records, as the server keeps them (the other modes play a quest: AccountQuest.cs).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		// The dungeon created last and not yet ended (0: none), its grade, and its stages' quests.
		public int PlayingDungeon;
		public int PlayingDungeonLevel;
		public List<int> PlayingStages = new List<int>();

		// The guild raid boss (its index) whose raid game the account plays (0: none).
		public int PlayingRaid;

		// The blood memory records, by season: the tries made, and the best time with the try and the day that set it.
		public Dictionary<int, BMNet.BloodMemoryRankData> BloodMemory = new Dictionary<int, BMNet.BloodMemoryRankData>();

		// When each crack of the list (Cracks) closes, by its index and its opener's name.
		public Dictionary<string, DateTime> CrackEnds = new Dictionary<string, DateTime>();
	}
}
