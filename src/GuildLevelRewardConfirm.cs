/*
 * Lists the guild level-up rewards for each player level record at or above the guild's reward
 * level, and lets the player claim the next one. SetRewardList fills the rows from the level data.
 * Receive asks the server for the reward. OnReceive adds that level's coin and fame to the guild,
 * advances reward_level, and hands the returned items to rewardConfirm, whose close callback
 * rebuilds the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BMNet;

namespace Ire {
    public class GuildLevelRewardConfirm : MonoBehaviour {
        public dfPanel panel;

        public dfScrollPanel list;

        public RewardConfirm rewardConfirm;

        public void Show() {
            panel.Show();
            SetRewardList();
        }

        private void SetRewardList() {
            List<SDataPlayer> playerDatas = SystemDataMgr.Instance.PlayerMgr.dataList.Values.ToList();
            GameObject obj = ResourcesMgr.LoadResource("UI/Guild/GuildLevelRewardList") as GameObject;

            for(int i = 0, count = playerDatas.Count; i < count; ++i) {
                SDataPlayer player = playerDatas[i];
                // Levels below the guild's reward_level are skipped, so the first row shown is the
                // next reward.
                int guildRewardLevel = GuildGUI.Instance.Guild.reward_level;
                if(player.Level < guildRewardLevel) {
                    continue;
                }

                // The item key is the sum of GuildMember_LevelupExpSupport and
                // GuildMember_LevelupGoldSupport from the level record.
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(player.GuildMember_LevelupExpSupport + player.GuildMember_LevelupGoldSupport, false);
                dfControl control = list.AddPrefab(obj);
                for(int j = 0, jCount = control.Controls.Count; j < jCount; ++j) {
                    dfControl con = control.Controls[j];
                    switch(con.name) {
                        case "Level":
                            dfLabel level = con as dfLabel;
                            level.Text = string.Format(Util.LocalizedContentsString("LEVEL"), player.Level);
                            break;
                        case "Icon":
                            dfSprite icon = con as dfSprite;
                            icon.SpriteName = item.IconName;
                            break;
                        case "Item":
                            dfLabel label = con as dfLabel;
                            label.Text = Util.LocalizedNameString(item.Localize);
                            label.Color = Util.GetItemGradeColor(item.Grade);
                            break;
                        case "Fame":
                            dfLabel fame = con as dfLabel;
                            fame.Text = Util.ConvertNumberForm(player.GuildMember_LevelupContribution);
                            break;
                        case "Coin":
                            dfLabel coin = con as dfLabel;
                            coin.Text = Util.ConvertNumberForm(player.GuildMember_LevelupGuildCoin);
                            break;
                        case "Receive":
                            // Only the row whose level equals reward_level gets a live button, and
                            // only once the player has reached that level. E.g. with reward_level
                            // 5, a level 7 player can claim row 5, while a level 4 player gets no
                            // button.
                            if(player.Level == guildRewardLevel && guildRewardLevel <= Player.Instance.Level) {
                                ButtonDataBinding binding = con.GetComponent<ButtonDataBinding>();
                                binding.data = player;
                                binding.click_binding = Receive;
                            } else {
                                con.IsVisible = false;
                            }
                            break;
                    }

                }
            }
            obj = null;
        }

        /// <summary>
        /// The bound data is not used; the server request carries no level.
        /// </summary>
        private void Receive<T>(T data) {
            WebController.Instance.GuildLevelReward(OnReceive);
        }

        private void OnReceive<T>(T data) {
            // The record is looked up before reward_level is incremented, so the coin and fame
            // added are those of the level just claimed.
            SDataPlayer player = SystemDataMgr.Instance.PlayerMgr.Find(GuildGUI.Instance.Guild.reward_level);
            GuildGUI.Instance.Guild.coin += player.GuildMember_LevelupGuildCoin;
            GuildGUI.Instance.Guild.fame += player.GuildMember_LevelupContribution;
            ++GuildGUI.Instance.Guild.reward_level;

            Util.AllRemoveChildControl(list);
            Res_GuildLevelReward packet = data as Res_GuildLevelReward;
            // Hides this panel while rewardConfirm shows the items; OnCloseReward shows it again
            // and rebuilds from the new reward_level.
            panel.IsVisible = false;

            rewardConfirm.Init(packet.item_list, OnCloseReward);
        }

        private void OnCloseReward() {
            panel.IsVisible = true;
            SetRewardList();
        }

        public void Close() {
            Util.AllRemoveChildControl(list);
            panel.Hide();
        }
    }
}
