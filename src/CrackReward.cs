/*
 * Fills a reward panel for a crack from the level 1 quest with the crack's index, showing its
 * experience and gold after scaling both by the player's level revise factor.
 */
using UnityEngine;

using BMNet;

namespace Ire
{
	public class CrackReward : MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel title;
		public dfLabel description;

		public dfSprite reward_icon1;
		public dfLabel reward_name1;
		public dfLabel reward_exp;
		public dfLabel reward_gold;

		public void Init(SDataCrack crack)
		{
			panel.IsVisible = true;
			title.Text = string.Format(Util.LocalizedNameString ("CRACKREWARDTITLE"), Util.LocalizedNameString (crack.Index.ToString ()));

			SDataQuest quest = SystemDataMgr.Instance.QuestMgr.Find(crack.Index, 1);

			float revise = Util.GetPlayerLevelRevise(quest.RecommendLevel);

			// Example: EXP 100 with revise 0.2 becomes 120. The floor drops any fraction, and a
			// revise of 0 leaves the value unchanged.
			float exp = quest.EXP;
			if(revise != 0){
				exp += exp * revise;
				exp = Mathf.Floor(exp);
			}
			reward_exp.Text = Util.ConvertNumberForm(exp);

			float gold = quest.Gold;
			// Gold 130 with revise -0.25 gives 97.5, floored to 97; a gold of 0 stays 0.
			if(gold != 0){
				gold += gold * revise;
				gold = Mathf.Floor(gold);
			}
			reward_gold.Text = Util.ConvertNumberForm(gold);
		}

		public void Close(){
			panel.IsVisible = false;
		}
	}

}
