// Stand-in for the game's server: what an account keeps for the forge (the recipes unlocked with gem).
using System.Collections.Generic;

namespace GameServer
{
	public partial class Account
	{
		public List<int> UnlockedRecipes = new List<int>();
	}
}
