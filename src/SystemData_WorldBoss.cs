/*
 * Declares serializable world boss data: a SystemData_Base subclass holding an array of
 * SDataWorldBoss entries, each with integer settings and an integer array of bonus drop items.
 */
using System;
using UnityEngine;

namespace Ire
{
    // 테이블 초기화할 때 참조될 타입
    [Serializable]
	public class SystemData_WorldBoss : SystemData_Base
	{
        [SerializeField]
        public SDataWorldBoss[] data= null;
	}
	
    // (내부)
    [Serializable]
    public class SDataWorldBoss
    {
		[SerializeField]
		public int Index;
        [SerializeField]
        public int BossGrade;
        [SerializeField]
        public int LevelUpClearCount;
        [SerializeField]
		public int StartPrice;
		[SerializeField]
		public int LevelDownPrice;
		[SerializeField]
		public int LevelUpRewardGem;
		[SerializeField]
        public int[] BonusDropItems;
    };
}
