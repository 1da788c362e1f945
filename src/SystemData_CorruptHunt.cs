/*
 * Serializable table asset for the league rows. data stays null until the asset is deserialized.
 */
using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_CorruptHunt : SystemData_Base
	{
		[SerializeField]
		public SDataCorruptHunt[] data = null;
	}

	// 구원 리그
	[Serializable]
	public class SDataCorruptHunt
	{
		[SerializeField]
		public SalvationLeagueType League;
		/// <summary>
		/// Six numbered groups follow, each with a reward group, a Peronia reward group and a guild
		/// fame value; fields sharing a number belong to the same group.
		/// </summary>
		[SerializeField]
		public int RewardGroup1;
		[SerializeField]
		public int PeroniaRewardGroup1;
		[SerializeField]
		public int GuildFameRewardGroup1;
		[SerializeField]
		public int RewardGroup2;
		[SerializeField]
		public int PeroniaRewardGroup2;
		[SerializeField]
		public int GuildFameRewardGroup2;
		[SerializeField]
		public int RewardGroup3;
		[SerializeField]
		public int PeroniaRewardGroup3;
		[SerializeField]
		public int GuildFameRewardGroup3;
		[SerializeField]
		public int RewardGroup4;
		[SerializeField]
		public int PeroniaRewardGroup4;
		[SerializeField]
		public int GuildFameRewardGroup4;
		[SerializeField]
		public int RewardGroup5;
		[SerializeField]
		public int PeroniaRewardGroup5;
		[SerializeField]
		public int GuildFameRewardGroup5;
		[SerializeField]
		public int RewardGroup6;
		[SerializeField]
		public int PeroniaRewardGroup6;
		[SerializeField]
		public int GuildFameRewardGroup6;
	}
}
