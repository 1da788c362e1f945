/*
 * Keys popup rows by PopupType for Find; Initialize must run first.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 팝업 연출 테이블 (SystemData_Popup)
	/// </summary>
	public class PopupDataMgr
	{
		private Dictionary<PopupType, SDataPopup> dataList = new Dictionary<PopupType, SDataPopup>();

		public void Initialize(SDataPopup[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// A duplicate Type keeps the last row; Find gives null for absent types.
			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Type] = data[i];
		}

		public SDataPopup Find(PopupType type)
		{
			SDataPopup data = null;
			dataList.TryGetValue(type, out data);
			return data;
		}
	}
}
