/*
 * Shows one quest's title, clear rank and first-clear rewards on a panel, and starts that quest
 * when asked. SetInformation stores the quest and builds a map from quest level to clear rank out
 * of the player's records. It then calls SetInfo, which walks the panel's direct children by name
 * and shows, hides or fills each one, with different layouts for an open and a locked quest.
 * CreateQuest uses the same stored quest and open flag to send a create request. Its callback
 * saves the selection, hands the quest and response to GameMgr and switches to the game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class StoryInformation : MonoBehaviour
    {
        /// <summary>
        /// Parent panel whose direct children are matched by their GameObject name in SetInfo, so
        /// renaming a child in the scene changes which branch handles it.
        /// </summary>
        public dfControl control;

        /// <summary>
        /// Quest shown by the panel, read by SetInfo, CreateQuest and OnCreateQuest; it is null
        /// until SetInformation runs.
        /// </summary>
        SDataQuest cur_quest;
        /// <summary>
        /// Maps a quest level to the clear rank the player reached on it; it holds only levels with
        /// a real rank.
        /// </summary>
        private Dictionary<byte, byte> ranks = new Dictionary<byte, byte>();
        /// <summary>
        /// Gates CreateQuest, so a locked quest never sends a request.
        /// </summary>
        bool is_open;

        /// <summary>
        /// Entry point: my_quest may be null for a quest never played, which leaves ranks empty, so
        /// no rank sprite appears and the first-clear rewards can show.
        /// </summary>
        public void SetInformation(SDataQuest quest, BMNet.MyQuestData my_quest, bool is_open)
        {
            this.is_open = is_open;

            // Cleared on every call so ranks from the previously shown quest cannot leak into this
            // one.
            ranks.Clear();

            if(my_quest != null)
            {
                for(int i = 0, imax = my_quest.clear_rank_info.Count; i < imax; ++i)
                {
                    BMNet.QuestRankData ccr = my_quest.clear_rank_info[i];
                    // Entries with no rank, either the none member or a raw zero, are skipped, so
                    // a level counts as cleared only when it has a real rank.
                    if(ccr.clear_Rank == (int)ClearRankType.none || ccr.clear_Rank == 0) continue;

                    // Dictionary.Add throws if two entries share a quest_level, so each level must
                    // appear at most once with a real rank.
                    ranks.Add(ccr.quest_level, ccr.clear_Rank);
                }
            }

            // cur_quest must be assigned before SetInfo, which reads it for every named child.
            cur_quest = quest;
            SetInfo(is_open);
        }

        /// <summary>
        /// Rebuilds the whole panel on each call; children whose names match no case are shown when
        /// open and hidden when locked.
        /// </summary>
        void SetInfo(bool open)
        {
            for(int i = 0, imax = control.Controls.Count; i < imax; ++i)
            {
                dfControl cc = control.Controls[i];

                // Open layout: title, rank and first-clear rewards are shown and Terms is hidden.
                if(open)
                {
                    switch(cc.name)
                    {
                        case "Title":
                            cc.IsVisible = true;
                            dfLabel lbl = cc as dfLabel;
                            lbl.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
                            break;

                        case "Rank":
                            cc.IsVisible = true;
                            dfSprite lblChkCutscene = cc as dfSprite;
                            // Example: quest at level 2 with ranks {2 → r} gives sprite name
                            // "Rank_" plus the ClearRankType name of r; with no entry for level 2
                            // the sprite name is emptied.
                            if(ranks.ContainsKey((byte)cur_quest.QuestLevel))
                            {
                                lblChkCutscene.SpriteName = Util.AppendString("Rank_", System.Enum.GetName(typeof(ClearRankType), ranks[(byte)cur_quest.QuestLevel]));
                            }
                            else
                            {
                                lblChkCutscene.SpriteName = string.Empty;
                            }
                            break;

                        case "FirstClear":
                            // A FirstClearReward of 0 means no package, so the block is hidden.
                            if(cur_quest.FirstClearReward != 0)
                            {
                                // Once the level holds a rank, the first-clear reward has been
                                // earned and the block is hidden.
                                if(ranks.ContainsKey((byte)cur_quest.QuestLevel))
                                {
                                    cc.IsVisible = false;
                                }
                                else
                                {
                                    cc.IsVisible = true;
                                    List<SDataPackage> packges = SystemDataMgr.Instance.PackageMgr.Find(cur_quest.FirstClearReward);
                                    int rewardIndex = 0;
                                    for(int j = 0, jmax = cc.Controls.Count; j < jmax; ++j)
                                    {
                                        dfControl reward = cc.Controls[j];

                                        // Packages go to children containing "Reward" in child
                                        // order, one each. Example: three Reward panels and two
                                        // packages fill the first two, and the third keeps
                                        // whatever it showed before.
                                        if(reward.name.Contains("Reward") && rewardIndex < packges.Count)
                                        {
                                            SDataPackage package = packges[rewardIndex];
                                            SDataItem sItem = SystemDataMgr.Instance.ItemMgr.Find(package.ItemIndex);

                                            dfPanel rewardPanel = reward as dfPanel;
                                            // In the open layout the rarity frame is drawn as the
                                            // reward panel's own background.
                                            rewardPanel.BackgroundSprite = Util.GetItemRarityFrame(sItem.Rarity);

                                            for(int k = 0, kmax = reward.Controls.Count; k < kmax; ++k)
                                            {
                                                dfControl rewardItem = reward.Controls[k];

                                                switch(rewardItem.name)
                                                {
                                                    case "Icon":
                                                        dfSprite iconSprite = rewardItem as dfSprite;
                                                        iconSprite.SpriteName = sItem.IconName;
                                                        ButtonDataBinding iconBinding = iconSprite.GetComponent<ButtonDataBinding>();
                                                        iconBinding.data = sItem;
                                                        // The icon's binding holds the item as its data, and
                                                        // a click calls ViewInfo so the item's details can
                                                        // be shown.
                                                        iconBinding.click_binding = ViewInfo<object>;
                                                        break;

                                                    case "Count":
                                                        dfLabel counLabel = rewardItem as dfLabel;
                                                        // The count label combines an 'x' with the package's
                                                        // amount.
                                                        counLabel.Text = Util.AppendString('x', package.RewardAmount);
                                                        break;
                                                }
                                            }

                                            ++rewardIndex;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                cc.IsVisible = false;
                            }
                            break;

                        case "Terms":
                            cc.IsVisible = false;
                            break;

                        default:
                            cc.IsVisible = true;
                            break;
                    }

                    continue;
                }
                else
                {
                    // Locked layout: only Title, FirstClear, Terms and Sprite are visible, so Rank
                    // falls to the default and is hidden.
                    switch(cc.name)
                    {
                        case "Title":
                            cc.IsVisible = true;
                            dfLabel lbl = cc as dfLabel;
                            lbl.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
                            break;

                        case "FirstClear":
                            if(cur_quest.FirstClearReward != 0)
                            {
                                if(ranks.ContainsKey((byte)cur_quest.QuestLevel))
                                {
                                    cc.IsVisible = false;
                                }
                                else
                                {
                                    cc.IsVisible = true;
                                    List<SDataPackage> packges = SystemDataMgr.Instance.PackageMgr.Find(cur_quest.FirstClearReward);
                                    int rewardIndex = 0;
                                    for(int j = 0, jmax = cc.Controls.Count; j < jmax; ++j)
                                    {
                                        dfControl reward = cc.Controls[j];

                                        if(reward.name.Contains("Reward") && rewardIndex < packges.Count)
                                        {
                                            SDataPackage package = packges[rewardIndex];
                                            SDataItem sItem = SystemDataMgr.Instance.ItemMgr.Find(package.ItemIndex);

                                            for(int k = 0, kmax = reward.Controls.Count; k < kmax; ++k)
                                            {
                                                dfControl rewardItem = reward.Controls[k];

                                                switch(rewardItem.name)
                                                {
                                                    case "Icon":
                                                        dfSprite iconSprite = rewardItem as dfSprite;
                                                        iconSprite.SpriteName = sItem.IconName;
                                                        ButtonDataBinding iconBinding = iconSprite.GetComponent<ButtonDataBinding>();
                                                        iconBinding.data = sItem;
                                                        iconBinding.click_binding = ViewInfo<object>;
                                                        break;

                                                    // Here the rarity frame goes on a child named
                                                    // Background instead of the panel background used in
                                                    // the open layout.
                                                    case "Background":
                                                        dfSprite backgroundSprite = rewardItem as dfSprite;
                                                        backgroundSprite.SpriteName = Util.GetItemRarityFrame(sItem.Rarity);
                                                        break;

                                                    case "Count":
                                                        dfLabel counLabel = rewardItem as dfLabel;
                                                        counLabel.Text = Util.AppendString('x', package.RewardAmount);
                                                        break;
                                                }
                                            }
                                            ++rewardIndex;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                cc.IsVisible = false;
                            }
                            break;

                        // Terms is shown only while the quest is locked.
                        case "Terms":
                            cc.IsVisible = true;

                            break;

                        case "Sprite":
                            cc.IsVisible = true;
                            break;

                        default:
                            cc.IsVisible = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for a locked quest; otherwise it asks the server to create the stored quest
        /// at its level, with OnCreateQuest as the reply handler.
        /// </summary>
        public void CreateQuest()
        {
            if(!is_open)
            {
                return;
            }

            WebController.Instance.CreateQuest(cur_quest.Index, (byte)cur_quest.QuestLevel, OnCreateQuest<object>);
        }

        /// <summary>
        /// Runs on the server's reply; it reads cur_quest, so SetInformation must not have switched
        /// quests in between.
        /// </summary>
        void OnCreateQuest<T>(T data)
        {
            // The as cast yields null if the reply is not a Res_CreateQuest, and that null is
            // passed on to GameMgr.
            BMNet.Res_CreateQuest response = data as BMNet.Res_CreateQuest;
            // Act, quest index and level are written so the same selection can be read back later.
            SaveDataMgr.WriteUserData("?tag=SELECTACT", cur_quest.Act);
            SaveDataMgr.WriteUserData("?tag=SELECTQUESTINDEX", cur_quest.Index);
            SaveDataMgr.WriteUserData("?tag=SELECTQUESTLEVEL", cur_quest.QuestLevel);
            // Saved after all three writes so they are stored together before the scene changes.
            SaveDataMgr.SaveUserData();

            // GameMgr receives the quest and response before GoToGame is called.
            GameMgr.QuestData = cur_quest;
            GameMgr.response = response;
            CampMgr.Instance.GoToGame();
        }
        /// <summary>
        /// Click handler bound to reward icons; it passes the bound data straight to
        /// CampMgr.Instance.ItemInformation.
        /// </summary>
        public void ViewInfo<T>(T data)
        {
            CampMgr.Instance.ItemInformation(data);
        }
    }
}
