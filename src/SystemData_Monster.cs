/*
 * Table asset for monsters. SystemDataMgr loads it by name from the default data bundle and passes
 * data to MonsterMgr; data is null until deserialized.
 */
using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Monster : SystemData_Base
	{
		[SerializeField]
		public SDataMonster[] data = null;
	}

	// 몬스터
	[Serializable]
	public class SDataMonster
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public string Name;
		// 로컬라이즈 키
		[SerializeField]
		public string Localize;
		// 프리팹 (Monster/)
		[SerializeField]
		public string Resource;
		// UI 이미지 (UI/Monster/)
		[SerializeField]
		public string Icon;
		[SerializeField]
		public int Level;
		[SerializeField]
		public Tribe Tribe;
		[SerializeField]
		public int MaxHP;
		[SerializeField]
		public int GuardLevel;
		[SerializeField]
		public bool BackAttackable;
		[SerializeField]
		public ElementType ElementType;
		[SerializeField]
		public AbnormalType AbnormalType;
		/// <summary>
		/// Each resist value has a matching affect string further down: stun, weak, poison and
		/// explosion, with groggy added after them.
		/// </summary>
		[SerializeField]
		public int StunResist;
		[SerializeField]
		public int WeakResist;
		[SerializeField]
		public int PoisonResist;
		[SerializeField]
		public int ExplosionResist;
		[SerializeField]
		public int GroggyResist;
		[SerializeField]
		public string StunAffect;
		[SerializeField]
		public string WeakAffect;
		[SerializeField]
		public string PoisonAffect;
		[SerializeField]
		public string ExplosionAffect;
		[SerializeField]
		public string GroggyAffect;
		/// <summary>
		/// Starts as a new Ability, so a row created in code has one before any data is assigned.
		/// </summary>
		[SerializeField]
		public Ability Ability = new Ability();
	}
}
