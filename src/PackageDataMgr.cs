using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 패키지(보상 묶음) 테이블 (SystemData_Package): 한 인덱스에 여러 보상
	/// </summary>
	public class PackageDataMgr
	{
		private Dictionary<int, List<SDataPackage>> dataList = new Dictionary<int, List<SDataPackage>>();

		public void Initialize(SDataPackage[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
			{
				List<SDataPackage> list = null;
				if (dataList.TryGetValue(data[i].Index, out list) == false)
				{
					list = new List<SDataPackage>();
					dataList.Add(data[i].Index, list);
				}
				list.Add(data[i]);
			}
		}

		/// <summary>
		/// 패키지의 보상 목록 (없으면 빈 목록)
		/// </summary>
		public List<SDataPackage> Find(int index)
		{
			List<SDataPackage> list = null;
			if (dataList.TryGetValue(index, out list))
				return list;
			return new List<SDataPackage>();
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
