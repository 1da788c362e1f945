/*
 * Table asset for achievements. SystemDataMgr loads it by name from the default data bundle and
 * passes data to AchievementMgr; data stays null until the asset is deserialized.
 */
using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Achievement : SystemData_Base
	{
		[SerializeField]
		public SDataAchievement[] data = null;
	}

	// 업적 (한 인덱스에 단계별 행)
	[Serializable]
	public class SDataAchievement
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public AchievementType Type;
		[SerializeField]
		public AchievementSubject Subject;
		[SerializeField]
		public int SubjectCount;
		/// <summary>
		/// RewardType, RewardIndex and RewardAmount together describe a single reward for the row.
		/// </summary>
		[SerializeField]
		public RewardType RewardType;
		[SerializeField]
		public int RewardIndex;
		[SerializeField]
		public int RewardAmount;
	}
}
