/*
 * Titles the popup with the localized contents string keyed by the data's string form.
 */
namespace Ire {
	using UnityEngine;
	
	public class EpisodePopup : Popup {

		public override void SetData<T>(T data) {
			dfLabel title = base.GetComponentInChildren<dfLabel>();
			title.Text = Util.LocalizedContentsString(data.ToString());
		}
	}
}
