/*
 * Table asset for expedition buildings. SystemDataMgr loads it by name from the default data
 * bundle and passes data to ExpeditionMgr.InitializeDefault; data is null until deserialized.
 */
using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Expedition : SystemData_Base
	{
		[SerializeField]
		public SDataExpedition[] data = null;
	}

	// 원정 (캠프 건물, 인덱스, 레벨)
	[Serializable]
	public class SDataExpedition
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public int Level;
		[SerializeField]
		public ExpeditionType Type;
		[SerializeField]
		public int Grade;
		[SerializeField]
		public int RequireLevel;
		[SerializeField]
		public int UpgradeGold;
		[SerializeField]
		public int UpgradeGem;
		// 생산 시간 (초)
		[SerializeField]
		public int PlayTime;
		/// <summary>
		/// RewardType, RewardIndex and RewardAmount together describe the one reward a row
		/// produces.
		/// </summary>
		[SerializeField]
		public RewardType RewardType;
		[SerializeField]
		public int RewardIndex;
		[SerializeField]
		public int RewardAmount;
		[SerializeField]
		public SkillType BuffType;
		/// <summary>
		/// Plunder values are kept per row as gold and bone amounts.
		/// </summary>
		[SerializeField]
		public int PlunderGold;
		[SerializeField]
		public int PlunderBone;
		[SerializeField]
		public string NPC;
		[SerializeField]
		public string NPC_Comment;
	}
}
