/*
 * Keeps localized rows keyed by their Key string. Rows with a null or empty Key are skipped, and a
 * repeated Key keeps the last row.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 로컬라이즈 테이블 (SystemData_Localize_[언어])
	/// </summary>
	public class LocalizeDataMgr
	{
		private Dictionary<string, SDataLocalize> dataList = new Dictionary<string, SDataLocalize>();

		public void Initialize(SDataLocalize[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
			{
				if (string.IsNullOrEmpty(data[i].Key) == false)
					dataList[data[i].Key] = data[i];
			}
		}

		/// <summary>
		/// 키로 로컬라이즈 조회 (없으면 null)
		/// </summary>
		public SDataLocalize Find(string key)
		{
			SDataLocalize data = null;
			// A null key returns null without reaching the dictionary, whose lookup would throw on
			// a null key.
			if (key != null)
				dataList.TryGetValue(key, out data);
			return data;
		}
	}
}
