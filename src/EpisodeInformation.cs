/*
 * Shows one quest's episode entry in an unlocked or a locked layout. When unlocked, it can start
 * the quest's event flow and store the quest as the saved selection. SetInformation must run
 * before Episode, because Episode reads the quest and open flag recorded there.
 */
using UnityEngine;
using System.Linq;

namespace Ire
{
	public class EpisodeInformation : MonoBehaviour {

		public dfLabel label;
		public dfLabel terms;
		public dfControl episode;

		private SDataQuest cur_quest;
		private bool is_open;

		public void SetInformation(SDataQuest quest, bool open)
		{
			is_open = open;
			cur_quest = quest;
			// In the unlocked layout, Title and every other child are shown and Terms is hidden.
			// In the locked layout, only Terms and Frame stay visible.
			if(open)
			{
				episode.IsInteractive = true;
				int count = episode.Controls.Count;
				for(int i = 0; i < count; ++i)
				{
					var child = episode.Controls[i];
					switch(child.name)
					{
					case "Title":
						child.IsVisible = true;
						// The label text is refreshed only when a child named Title exists under
						// episode.
						label.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
						break;
					case "Terms":
						child.IsVisible = false;
						break;
					default:
						child.IsVisible = true;
						break;
					}
				}
			}
			else
			{
				episode.IsInteractive = false;
				int count = episode.Controls.Count;
				for(int i = 0; i < count; ++i)
				{
					var child = episode.Controls[i];
					switch(child.name)
					{
					case "Terms":
						child.IsVisible = true;
						break;
					case "Frame":
						child.IsVisible = true;
						break;
					default:
                        child.IsVisible = false;
						break;
					}
				}
			}
		}

		public void Episode()
		{
			if(!is_open)
				return;
			var flow = SystemDataMgr.Instance.EventFlowMgr.Find(cur_quest.EventFlow);
			// If the quest's event flow is not found, nothing happens and no selection is saved.
			if(flow == null)
				return;
            CampMgr.Instance.SetEpisode(flow);
			SaveDataMgr.WriteUserData("?tag=SELECTQUESTACT", cur_quest.Act);
			SaveDataMgr.WriteUserData("?tag=SELECTQUESTINDEX", cur_quest.Index);
			SaveDataMgr.WriteUserData("?tag=SELECTQUESTLEVEL", cur_quest.QuestLevel);
			SaveDataMgr.SaveUserData();
		}
	}
}
