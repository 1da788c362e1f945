/*
 * Declares Unity-serializable data holders: a SystemData_Base subclass whose data array stores
 * records, each with two rank bounds and two reward amounts.
 */
using System;

namespace Ire
{
	[Serializable]
	public class SystemData_GuildRank : SystemData_Base
	{
		[UnityEngine.SerializeField]
		public SDataGuildRank[] data;
	}

	[Serializable]
	public class SDataGuildRank
	{
		[UnityEngine.SerializeField]
		public int MinRank;

		[UnityEngine.SerializeField]
		public int MaxRank;

		[UnityEngine.SerializeField]
		public int RewardGuildCoin;

		[UnityEngine.SerializeField]
		public int RewardGem;
	}
}
