/*
 * Declares a Unity-serializable SystemData_Base subclass whose data array holds guide records made
 * of an index plus three integer columns.
 */
using System;

namespace Ire
{
	[Serializable]
	public class SystemData_InGameGuide : SystemData_Base
	{
		[UnityEngine.SerializeField]
		public SDataInGameGuide[] data;
	}

	[Serializable]
	public class SDataInGameGuide
	{
		[UnityEngine.SerializeField]
		public int Index;

		[UnityEngine.SerializeField]
		public int KR;

		[UnityEngine.SerializeField]
		public int EN;

		[UnityEngine.SerializeField]
		public int JP;
	}
}
