/*
 * Serializable table asset for guild raid rewards; data stays null until deserialized.
 * SystemDataMgr loads it by name from the default data bundle into GuildRaidRewardMgr.
 */
using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_GuildRaidReward : SystemData_Base
	{
		[SerializeField]
		public SDataGuildRaidReward[] data = null;
	}

	// 길드 레이드 보상
	[Serializable]
	public class SDataGuildRaidReward
	{
		/// <summary>
		/// Each row holds five reward groups under one Index.
		/// </summary>
		[SerializeField]
		public int Index;
		/// <summary>
		/// Each group has a condition, a guild fame amount, an item index and an item amount;
		/// fields with the same _GroupN suffix belong to one group, and groups 1 to 5 repeat this
		/// shape.
		/// </summary>
		[SerializeField]
		public int RewardCondition_Group1;
		[SerializeField]
		public int RewardGuildFame_Group1;
		[SerializeField]
		public int RewardItemIndex_Group1;
		[SerializeField]
		public int RewardItemAmount_Group1;
		[SerializeField]
		public int RewardCondition_Group2;
		[SerializeField]
		public int RewardGuildFame_Group2;
		[SerializeField]
		public int RewardItemIndex_Group2;
		[SerializeField]
		public int RewardItemAmount_Group2;
		[SerializeField]
		public int RewardCondition_Group3;
		[SerializeField]
		public int RewardGuildFame_Group3;
		[SerializeField]
		public int RewardItemIndex_Group3;
		[SerializeField]
		public int RewardItemAmount_Group3;
		[SerializeField]
		public int RewardCondition_Group4;
		[SerializeField]
		public int RewardGuildFame_Group4;
		[SerializeField]
		public int RewardItemIndex_Group4;
		[SerializeField]
		public int RewardItemAmount_Group4;
		[SerializeField]
		public int RewardCondition_Group5;
		[SerializeField]
		public int RewardGuildFame_Group5;
		[SerializeField]
		public int RewardItemIndex_Group5;
		[SerializeField]
		public int RewardItemAmount_Group5;
	}
}
