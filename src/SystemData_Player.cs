using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Player : SystemData_Base
	{
		[SerializeField]
		public SDataPlayer[] data = null;
	}

	// 플레이어 레벨
	[Serializable]
	public class SDataPlayer
	{
		[SerializeField]
		public int Level;
		// 이 레벨의 시작 누적 경험치
		[SerializeField]
		public long Start_Exp;
		// 다음 레벨의 시작 누적 경험치
		[SerializeField]
		public long End_Exp;
		[SerializeField]
		public int Max_HP;
		[SerializeField]
		public int Max_ST;
		[SerializeField]
		public int Max_ST_Recover;
		[SerializeField]
		public int StunResist;
		[SerializeField]
		public int WeakResist;
		[SerializeField]
		public int PoisonResist;
		[SerializeField]
		public int ExplosionResist;
		[SerializeField]
		public int Force;
		[SerializeField]
		public int Stability;
		[SerializeField]
		public int DecStability;
		// 매칭 가능 레벨
		[SerializeField]
		public int RoomMinLevel;
		[SerializeField]
		public int RoomMaxLevel;
		[SerializeField]
		public int QuickMinLevel;
		[SerializeField]
		public int QuickMaxLevel;
		// 이 레벨 달성 시 길드 지원 (경험치, 골드 보상 아이템)
		[SerializeField]
		public int GuildMember_LevelupExpSupport;
		[SerializeField]
		public int GuildMember_LevelupGoldSupport;
		[SerializeField]
		public int GuildMember_LevelupContribution;
		[SerializeField]
		public int GuildMember_LevelupGuildCoin;
	}
}
