using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_ComboAttack : SystemData_Base
	{
		[SerializeField]
		public SDataComboAttack[] data = null;
	}

	// 무기별 콤보 공격
	[Serializable]
	public class SDataComboAttack
	{
		[SerializeField]
		public ItemType WeaponType;
		[SerializeField]
		public bool Stance;
		[SerializeField]
		public Command[] Combo;
	}
}
