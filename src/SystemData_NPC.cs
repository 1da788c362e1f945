/*
 * Table asset for NPCs. SystemDataMgr loads it by name from the default data bundle and passes
 * data to NPCMgr.
 */
using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_NPC : SystemData_Base
	{
		[SerializeField]
		public SDataNPC[] data = null;
	}

	// NPC
	[Serializable]
	public class SDataNPC
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public int Level;
		// 장비 아이템 인덱스
		[SerializeField]
		public int Weapon;
		/// <summary>
		/// Item indices for the equipment slots, read the same way as Weapon.
		/// </summary>
		[SerializeField]
		public int Head;
		[SerializeField]
		public int Upper;
		[SerializeField]
		public int Lower;
		[SerializeField]
		public int Gloves;
		[SerializeField]
		public int Boots;
		[SerializeField]
		public SkillType Buff;
	}
}
