using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_GuildRaid : SystemData_Base
	{
		[SerializeField]
		public SDataGuildRaid[] data = null;
	}

	// 길드 레이드 (레이드 인덱스, 난이도)
	[Serializable]
	public class SDataGuildRaid
	{
		[SerializeField]
		public int RaidIndex;
		[SerializeField]
		public int Difficulty;
		[SerializeField]
		public string Scene;
		[SerializeField]
		public string BossImage;
		[SerializeField]
		public long TotalHealthPoint;
		// 인게임 제한 시간 (초)
		[SerializeField]
		public int IngameBattleTimer;
		// 레이드 유지 시간 (초)
		[SerializeField]
		public int BattleEndTimer;
		[SerializeField]
		public int LimitBattleCount;
		[SerializeField]
		public int LimitHelpChance;
		[SerializeField]
		public int MaxContribution;
		// 길드 코인
		[SerializeField]
		public int SummonPrice;
		[SerializeField]
		public int RecoveryPotion;
		[SerializeField]
		public SkillType CompanionBuff;
		[SerializeField]
		public int RewardIndex;
		[SerializeField]
		public int[] BossEquipments;
		[SerializeField]
		public int[] DropItems;
	}
}
