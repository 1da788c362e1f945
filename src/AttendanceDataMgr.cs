using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 출석 / 레테의 선물 테이블 (SystemData_AttendanceEvent)
	/// </summary>
	public class AttendanceDataMgr
	{
		private List<SDataAttendance> attendance = new List<SDataAttendance>();
		private List<SDataAttendance> leteGift = new List<SDataAttendance>();

		public void Initialize(SDataAttendance[] data)
		{
			attendance.Clear();
			leteGift.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
			{
				if (data[i].LeteGift)
					leteGift.Add(data[i]);
				else
					attendance.Add(data[i]);
			}
		}

		/// <summary>
		/// 출석 보상 (일차, 1부터)
		/// </summary>
		public SDataAttendance FindAttendance(int day)
		{
			return attendance.Find(x => x.Day == day);
		}

		/// <summary>
		/// 레테의 선물 보상 (일차, 1부터)
		/// </summary>
		public SDataAttendance FindLeteGift(int day)
		{
			return leteGift.Find(x => x.Day == day);
		}
	}
}
