/*
 * Shows a prologue quest's name and, on request, asks the web controller to create that quest.
 * When the response arrives, it saves the selection, hands the quest and response to GameMgr, and
 * moves to the game.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class PrologueInformation : MonoBehaviour {

		public dfLabel label;

		private SDataQuest cur_quest;

		public void SetInformation(SDataQuest quest)
		{
			cur_quest = quest;
			label.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
		}

		public void CreateQuest()
		{
			WebController.Instance.CreateQuest(cur_quest.Index, (byte)cur_quest.QuestLevel, OnCreateQuest);
		}

		private void OnCreateQuest<T>(T data)
		{
			var res = data as Res_CreateQuest;
			SaveDataMgr.WriteUserData<int>("?tag=SELECTACT", cur_quest.Act);
			SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTINDEX", cur_quest.Index);
			SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTLEVEL", cur_quest.QuestLevel);
			SaveDataMgr.SaveUserData();
			GameMgr.QuestData = cur_quest;
			GameMgr.response = res;
			CampMgr.Instance.GoToGame();
		}
	}
}
