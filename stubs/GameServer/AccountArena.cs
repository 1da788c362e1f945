// Stand-in for the game's server: an account's arena coins and results, as the server keeps them.
using System;

namespace GameServer
{
	public partial class Account
	{
		// The arena coins the matches gave on ArenaCoinDay; a new day starts the count again.
		public DateTime ArenaCoinDay;
		public int ArenaCoins;
		public int ArenaWins;
		public int ArenaLosses;

		// The arena coins given today.
		public int ArenaCoinsToday()
		{
			if (ArenaCoinDay != Clock().Date)
			{
				ArenaCoinDay = Clock().Date;
				ArenaCoins = 0;
			}
			return ArenaCoins;
		}

		// Seconds until the day's arena coin count starts again.
		public float SecondsToNextArenaDay()
		{
			DateTime now = Clock();
			return (float)(now.Date.AddDays(1) - now).TotalSeconds;
		}
	}
}
