/*
 * Declares Unity-serializable data: a SystemData_Base subclass whose data array holds inventory
 * slot records made of a number, a slot count and two prices.
 */
using System;

namespace Ire
{
	[Serializable]
	public class SystemData_InventorySlot : SystemData_Base
	{
		[UnityEngine.SerializeField]
		public SDataInventorySlot[] data;
	}

	[Serializable]
	public class SDataInventorySlot
	{
		[UnityEngine.SerializeField]
		public int Num;

		[UnityEngine.SerializeField]
		public int SlotCount;

		[UnityEngine.SerializeField]
		public int GoldPrice;

		[UnityEngine.SerializeField]
		public int GemPrice;
	}
}
