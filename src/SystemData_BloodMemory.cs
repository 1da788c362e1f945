/*
 * Serializable table asset whose data array holds one SDataBloodMemory row per entry; data stays
 * null until the asset is deserialized.
 */
using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_BloodMemory : SystemData_Base
	{
		[SerializeField]
		public SDataBloodMemory[] data = null;
	}

	// 핏빛 기억
	[Serializable]
	public class SDataBloodMemory
	{
		[SerializeField]
		public int Index;
		// 플레이어가 쓰는 아이템 그룹
		[SerializeField]
		public string ItemGroup;
		// 로컬라이즈 키
		[SerializeField]
		public string PlayerCharacter;
		[SerializeField]
		public string PlayerTexture;
		[SerializeField]
		public string TargetTexture;
		/// <summary>
		/// Five skill slots, Skill1 to Skill5, each holding a SkillType value.
		/// </summary>
		[SerializeField]
		public SkillType Skill1;
		[SerializeField]
		public SkillType Skill2;
		[SerializeField]
		public SkillType Skill3;
		[SerializeField]
		public SkillType Skill4;
		[SerializeField]
		public SkillType Skill5;
		[SerializeField]
		public int WinnerReward;
		/// <summary>
		/// Each of the three rank groups carries one reward as type, index and amount; fields with
		/// the same group number belong together.
		/// </summary>
		[SerializeField]
		public RewardType RankGroup1RewardType;
		[SerializeField]
		public int RankGroup1RewardIndex;
		[SerializeField]
		public int RankGroup1RewardAmount;
		[SerializeField]
		public RewardType RankGroup2RewardType;
		[SerializeField]
		public int RankGroup2RewardIndex;
		[SerializeField]
		public int RankGroup2RewardAmount;
		[SerializeField]
		public RewardType RankGroup3RewardType;
		[SerializeField]
		public int RankGroup3RewardIndex;
		[SerializeField]
		public int RankGroup3RewardAmount;
		/// <summary>
		/// Four guild fame values, one per group, separate from the three rank reward groups above.
		/// </summary>
		[SerializeField]
		public int GuildFameRewardGroup1;
		[SerializeField]
		public int GuildFameRewardGroup2;
		[SerializeField]
		public int GuildFameRewardGroup3;
		[SerializeField]
		public int GuildFameRewardGroup4;
	}
}
