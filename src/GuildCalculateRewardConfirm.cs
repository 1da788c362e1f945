/*
 * Shows the guild's pending reward posts as a scrolling list and lets the player claim them one at
 * a time. SetList builds one row from a prefab per entry in the guild's post list and binds each
 * row's button to GetPost with that post. GetPost stores the post and asks the server to claim it.
 * OnGetPost then applies the reward to the locally held guild or player values, shows a toast,
 * removes the post and rebuilds the list. Close empties the post list and calls the callback given
 * to Show.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BMNet;

namespace Ire {
    public class GuildCalculateRewardConfirm : MonoBehaviour {
        public dfPanel panel;

        public dfScrollPanel scroll;

        /// <summary>
        /// Post being claimed; set by GetPost and read by OnGetPost, so a response is applied to
        /// the most recently clicked post.
        /// </summary>
        private GuildPostData post;

        /// <summary>
        /// Callback run by Close after the panel is hidden; may be null, which Close checks.
        /// </summary>
        private Action receive;

        public void Show(Action receive) {
            this.receive = receive;
            panel.IsVisible = true;
            SetList();
        }

        private void SetList() {
            // Row prefab loaded once per build and added to the scroll panel once per post.
            GameObject obj = ResourcesMgr.LoadResource("UI/Guild/CalculateRewardList") as GameObject;
            List<GuildPostData> list = GuildGUI.Instance.Guild.post;
            for(int i = 0, count = list.Count; i < count; ++i) {
                GuildPostData data = list[i];
                dfControl control = scroll.AddPrefab(obj);

                // Each row's children are matched by name; a child with any other name is left as
                // it is in the prefab.
                for(int j = 0, jCount = control.Controls.Count; j < jCount; ++j) {
                    dfControl con = control.Controls[j];
                    switch(con.name) {
                        case "Icon":
                            dfSprite icon = con as dfSprite;
                            // Reward types other than fame, guild coin and gem leave the prefab's
                            // sprite unchanged; the Name case below does the same for its text.
                            switch((GuildRewardType)data.reward_type) {
                                case GuildRewardType.RewardFame:
                                    icon.SpriteName = "Icon_Guild_Fame_01";
                                    break;
                                case GuildRewardType.RewardGuildCoin:
                                    icon.SpriteName = "Icon_Guild_Coin_01";
                                    break;
                                case GuildRewardType.RewardGem:
                                    icon.SpriteName = "Icon_Gem";
                                    break;
                            }
                            break;
                        case "Name":
                            dfLabel name = con as dfLabel;
                            switch((GuildRewardType)data.reward_type) {
                                case GuildRewardType.RewardFame:
                                    name.Text = Util.LocalizedNameString("GUILDFAME");
                                    break;
                                case GuildRewardType.RewardGuildCoin:
                                    name.Text = Util.LocalizedNameString("GUILDCOIN");
                                    break;
                                case GuildRewardType.RewardGem:
                                    name.Text = Util.LocalizedNameString("GEM");
                                    break;
                            }
                            break;
                        case "Title":
                            dfLabel title = con as dfLabel;
                            // Post types that are not listed leave the title as it is in the
                            // prefab.
                            switch((GuildPostType)data.post_type) {
                                case GuildPostType.RankReward:
                                    title.Text = Util.LocalizedNameString("PostRankReward");
                                    break;
                                case GuildPostType.DespairReward:
                                    title.Text = Util.LocalizedNameString("PostDespairReward");
                                    break;
                                case GuildPostType.BloodMemoryRankReward:
                                    title.Text = Util.LocalizedNameString("PostBloodMemoryRankReward");
                                    break;
                                case GuildPostType.GuildRankReward:
                                    title.Text = Util.LocalizedNameString("GUILDRANKREWARD");
                                    break;
                                case GuildPostType.GuildCalculateReward:
                                    title.Text = Util.LocalizedNameString("GETREWARDCACULATINGGUILDRANK");
                                    break;
                                case GuildPostType.GuildRaidReward:
                                    title.Text = Util.LocalizedNameString("PostGuildRaidReward");
                                    break;
                            }
                            break;
                        case "Count":
                            dfLabel countLabel = con as dfLabel;
                            countLabel.Text = Util.ConvertNumberForm(data.reward_count);
                            break;
                        case "Button":
                            // The button carries the post as its data, so the shared GetPost
                            // handler knows which row was clicked.
                            ButtonDataBinding binding = con.GetComponent<ButtonDataBinding>();
                            binding.data = data;
                            binding.click_binding = GetPost;
                            break;
                    }
                }
            }
            // Only drops the local reference to the loaded prefab.
            obj = null;
        }

        private void GetPost<T>(T data) {
            // data is cast with as, so the button must have been bound with a GuildPostData for
            // post to be usable.
            post = data as GuildPostData;
            WebController.Instance.GetGuildPost(post.post_sn, OnGetPost);
        }

        /// <summary>
        /// Applies the reward to the local guild and player values once the server confirms the
        /// claim.
        /// </summary>
        private void OnGetPost<T>(T data) {
            switch((GuildRewardType)post.reward_type) {
                case GuildRewardType.RewardFame:
                    GuildGUI.Instance.Guild.fame += post.reward_count;
                    break;
                case GuildRewardType.RewardGuildCoin:
                    GuildGUI.Instance.Guild.coin += post.reward_count;
                    break;
                // The gem totals before and after are both passed to IncreaseGem, e.g. 40 gems
                // plus a reward of 10 gives IncreaseGem(40, 50).
                case GuildRewardType.RewardGem:
                    int prevGem = Player.Instance.Gem;
                    Player.Instance.Gem += post.reward_count;
                    CampMgr.Instance.IncreaseGem(prevGem, Player.Instance.Gem);
                break;
            }

            // Every listed post type gets the same GETREWARD toast, formatted with that type's
            // localized name and wrapped in colour markup.
            switch((GuildPostType)post.post_type) {
                case GuildPostType.RankReward:
                    CampMgr.Instance.AddToast(Util.AppendString("[color #FF0066]",
                        string.Format(Util.LocalizedContentsString("GETREWARD"), Util.LocalizedNameString("PostRankReward")), "[/color]"));
                    break;
                case GuildPostType.DespairReward:
                    CampMgr.Instance.AddToast(Util.AppendString("[color #FF0066]",
                        string.Format(Util.LocalizedContentsString("GETREWARD"), Util.LocalizedNameString("PostDespairReward")), "[/color]"));
                    break;
                case GuildPostType.BloodMemoryRankReward:
                    CampMgr.Instance.AddToast(Util.AppendString("[color #FF0066]",
                        string.Format(Util.LocalizedContentsString("GETREWARD"), Util.LocalizedNameString("PostBloodMemoryRankReward")), "[/color]"));
                    break;
                case GuildPostType.GuildRankReward:
                    CampMgr.Instance.AddToast(Util.AppendString("[color #FF0066]",
                        string.Format(Util.LocalizedContentsString("GETREWARD"), Util.LocalizedNameString("GUILDRANKREWARD")), "[/color]"));
                    break;
                case GuildPostType.GuildCalculateReward:
                    CampMgr.Instance.AddToast(Util.AppendString("[color #FF0066]",
                        string.Format(Util.LocalizedContentsString("GETREWARD"), Util.LocalizedNameString("GETREWARDCACULATINGGUILDRANK")), "[/color]"));
                    break;
                case GuildPostType.GuildRaidReward:
                CampMgr.Instance.AddToast(Util.AppendString("[color #FF0066]",
                        string.Format(Util.LocalizedContentsString("GETREWARD"), Util.LocalizedNameString("PostGuildRaidReward")), "[/color]"));
                    break;
            }
            // Removing the post and rebuilding from scratch keeps the rows in step with the
            // guild's post list, so a claimed post no longer shows a row.
            GuildGUI.Instance.Guild.post.Remove(post);
            Util.AllRemoveChildControl(scroll);
            SetList();
        }

        public void Close() {
            // Clears every remaining post from the guild's list, claimed or not, before removing
            // the rows and hiding the panel.
            GuildGUI.Instance.Guild.post.Clear();
            Util.AllRemoveChildControl(scroll);
            panel.IsVisible = false;
            if(receive != null) {
                receive();
            }
        }
    }
}
