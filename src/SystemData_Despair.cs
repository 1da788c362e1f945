/*
 * Serializable table asset for the tower rows; data stays null until deserialized, and each row is
 * keyed by floor and league.
 */
using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Despair : SystemData_Base
	{
		[SerializeField]
		public SDataDespair[] data = null;
	}

	// 절망의 탑 (층, 리그)
	[Serializable]
	public class SDataDespair
	{
		// 층
		[SerializeField]
		public int Name;
		// 리그
		[SerializeField]
		public int QuestLevel;
		[SerializeField]
		public int QuestIndex;
		[SerializeField]
		public string Scene;
		[SerializeField]
		public int Boss;
		[SerializeField]
		public int LimitTime;
		[SerializeField]
		public int RecommendLevel;
		/// <summary>
		/// Two independent SkillType buffs per row, one labeled corrupt and one companion.
		/// </summary>
		[SerializeField]
		public SkillType CorruptBuff;
		[SerializeField]
		public SkillType CompanionBuff;
		[SerializeField]
		public int ReviveLimit;
		[SerializeField]
		public int RewardEXP;
		/// <summary>
		/// Rewards are split into separate integer fields for experience, gold, soul and one item
		/// index.
		/// </summary>
		[SerializeField]
		public int RewardGold;
		[SerializeField]
		public int RewardSoul;
		[SerializeField]
		public int RewardItemIndex;
		[SerializeField]
		public int TryCount;
		[SerializeField]
		public int ResetGem;
	}
}
