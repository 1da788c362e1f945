/*
 * Shows localized contents looked up by the data's string form; cancel acts as OK.
 */
namespace Ire {
	using UnityEngine;
	
	public class NewSection : Popup {
		public dfLabel contents;

		public override void SetData<T>(T data) {
			SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find(data.ToString());
			contents.Text = localize.Contents;
		}

		public override void OnCancel() {
			OnOK();
		}
	}
}
