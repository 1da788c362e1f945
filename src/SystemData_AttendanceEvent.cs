using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_AttendanceEvent : SystemData_Base
	{
		[SerializeField]
		public SDataAttendance[] data = null;
	}

	// 출석 보상
	[Serializable]
	public class SDataAttendance
	{
		// 일차 (1부터)
		[SerializeField]
		public int Day;
		// 레테의 선물이면 true, 출석이면 false
		[SerializeField]
		public bool LeteGift;
		[SerializeField]
		public RewardType RewardType;
		[SerializeField]
		public int RewardIndex;
		[SerializeField]
		public int RewardAmount;
		[SerializeField]
		public int Mileage;
	}
}
