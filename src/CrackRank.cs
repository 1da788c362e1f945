/*
 * Shows a ranking panel for a crack. Init makes the panel visible, sets a title and adds one
 * prefab row per ranking entry, filling each row's children according to their object names. A
 * row's Info child gets a click binding that fetches that player's data from the server and opens
 * the shared UserInformation panel with it. Close removes the rows and hides both panels.
 * IsVisible and CloseRank treat the two panels as one unit, so callers can close whichever layer
 * is open.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class CrackRank : MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel title;
		public dfScrollPanel list;

		public dfEventBinding close;

		/// <summary>
		/// Set from the server response in OnViewPlayer and passed to UserInformation; it holds the
		/// most recently viewed player.
		/// </summary>
		private OtherCharacterData user;

		/// <summary>
		/// Maps a child control's object name to the case number used by Init's switch. A false
		/// result leaves the child untouched, so any other children in the prefab are skipped.
		/// </summary>
		private static bool GetFieldValue(string key, out int value) {
			switch (key) {
				case "Name":
					value = 0;
					return true;
				case "PlayCount":
					value = 1;
					return true;
				case "PlayTime":
					value = 2;
					return true;
				case "Info":
					value = 3;
					return true;
				case "Rank":
					value = 4;
					return true;
				case "RankIcon":
					value = 5;
					return true;
				default:
					value = 0;
					return false;
			}
		}

		public bool IsVisible
		{
			// True while either this panel or the UserInformation panel opened from a row is
			// showing.
			get { return panel.IsVisible || UserInformation.Instance.panel.IsVisible; }
		}

		public void Init(int index, TimeCrackRankData crack, List<TimeCrackRankData> cracks)
		{
			panel.IsVisible = true;
			title.Text = string.Format(Util.LocalizedNameString ("CRACKRANKTITLE"), string.Empty, Util.LocalizedNameString (index.ToString ()));
			
			GameObject crack_prefab = ResourcesMgr.LoadResource ("UI/Camp/CrackRankList") as GameObject;
			int count = cracks.Count;
			for(int i = 0; i < count; i++){
				TimeCrackRankData data = cracks[i];
				dfControl control = list.AddPrefab(crack_prefab);
				control.AllowSignalEvents = false; //picking 막기위한 방법
				
				int cnt = control.Controls.Count;
				for(int j = 0; j < cnt; j++){
					dfControl sub = control.Controls [j];
					int v;
					if(GetFieldValue(sub.name, out v)) 
					switch(v){
					case 0:
						dfLabel name = sub as dfLabel;
						name.Text = data.character_name;
						break;
						
					case 1:
						dfLabel play_count = sub as dfLabel;
						play_count.Text = string.Format(Util.LocalizedContentsString("ROUND"), data.play_try_count);
						break;
						
					case 2:
						dfLabel time = sub as dfLabel;
						time.Text = Util.ConvertDetailTimeString(data.play_time_sec);
						break;
						
					case 3:
						ButtonDataBinding view = sub.GetComponent<ButtonDataBinding>();
						// The row's entry object is stored as the binding data and handed back to
						// ViewPlayer on click.
						view.click_binding = ViewPlayer<object>;
						view.data = data;
						break;
						
					case 4:
						dfLabel rank = sub as dfLabel;
						// A rank of zero or below shows as a dash.
						rank.Text = data.my_rank <= 0 ? "-" : data.my_rank.ToString();
						break;
						
					case 5:
						dfSprite rank_icon = sub as dfSprite;
						// Ranks 1, 2 and 3 each get their own icon. Any other rank, including 0 or
						// a negative value, gets the outside-group icon.
						switch(data.my_rank){
						case 1:
							rank_icon.SpriteName = "Icon_BloodPact_FirstGroup";
							break;
						case 2:
							rank_icon.SpriteName = "Icon_BloodPact_SecondGroup";
							break;
						case 3:
							rank_icon.SpriteName = "Icon_BloodPact_ThirdGroup";
							break;
						default:
							rank_icon.SpriteName = "Icon_BloodPact_OutsideGroup";
							break;
						}
						break;
					}
				}
			}
		}

		public void Close()
		{
			Util.AllRemoveChildControl(list);
			
			UserInformation.Instance.Close();
			panel.IsVisible = false;
		}



		/// <summary>
		/// Closes one layer per call. If the rank panel is open, it closes everything and returns
		/// true. Otherwise it only closes a lone UserInformation panel and returns false.
		/// </summary>
		public bool CloseRank()
		{
			if (panel.IsVisible)
			{
				Close();
				return true;
			}
			
			if (UserInformation.Instance.panel.IsVisible) UserInformation.Instance.Close();
			
			return false;
		}

		private void ViewPlayer<T>(T data){
			// Reads character_sn by reflection, so the bound object needs a public field of that
			// name holding a long, or the lookup or the cast fails.
			var field = data.GetType ().GetField ("character_sn");
			long sn = (long)field.GetValue (data);
			
			WebController.Instance.GetFriendsInfo (sn, OnViewPlayer<object>);
		}
		
		private void OnViewPlayer<T>(T data){
			// The server reply is expected to be a Res_GetOtherCharacterData; its character_data
			// becomes the viewed user.
			Res_GetOtherCharacterData response = data as Res_GetOtherCharacterData;
			
			user = response.character_data;
			
			ViewPlayerInfo ();
		}
		
		private void ViewPlayerInfo(){
			UserInformation.Instance.Init (user, null);
		}
	}

}
