/*
 * Declares a SystemData_Base subclass whose serialized data array holds SDataItem records.
 */
using System;


namespace Ire
{
	[Serializable]
	public class SystemData_Item : SystemData_Base
	{
		[UnityEngine.SerializeField]
		public SDataItem[] data;
	}

}
