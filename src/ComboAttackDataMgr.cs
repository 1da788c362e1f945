using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 콤보 공격 테이블 (SystemData_ComboAttack)
	/// </summary>
	public class ComboAttackDataMgr
	{
		// 무기 타입, 콤보 목록
		private Dictionary<ItemType, List<SDataComboAttack>> dataList = new Dictionary<ItemType, List<SDataComboAttack>>();

		public void Initialize(SDataComboAttack[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
			{
				List<SDataComboAttack> list = null;
				if (dataList.TryGetValue(data[i].WeaponType, out list) == false)
				{
					list = new List<SDataComboAttack>();
					dataList.Add(data[i].WeaponType, list);
				}
				list.Add(data[i]);
			}
		}

		/// <summary>
		/// 무기 타입의 콤보 목록 (없으면 null)
		/// </summary>
		public List<SDataComboAttack> Find(ItemType weapon_type)
		{
			List<SDataComboAttack> list = null;
			dataList.TryGetValue(weapon_type, out list);
			return list;
		}
	}
}
