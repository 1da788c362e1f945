/*
 * Shows the guild ranking with each guild's rank, emblem, name, master, fame, level, member count
 * and rank reward, plus the time left in the season. Show asks the server for the list. The
 * response is sorted by rank number and turned into rows from a prefab, and its remaining seconds
 * are formatted into the season timer label. Close removes the rows so the next Show rebuilds
 * them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BMNet;

namespace Ire {
    public class GuildRankConfirm : MonoBehaviour {
        public dfPanel panel;

        public dfScrollPanel list;

        public dfLabel leagueTime;

        public void Show() {
            panel.Show();
            Init();
        }

        private void Init() {
            WebController.Instance.GetGuildRankList(OnGetGuildRankList);
        }

        private void OnGetGuildRankList<T>(T data) {
            Res_GuildRankList packet = data as Res_GuildRankList;
            // Sorted ascending so rank 1 is the first row, whatever order the server sent.
            packet.list.Sort(delegate(GuildRankListData x, GuildRankListData y){
                return x.rank_no.CompareTo(y.rank_no);
            });
            SetRankList(packet.list);
            // The timer is set even when the list is empty.
            leagueTime.Text = string.Format(Util.LocalizedContentsString("SEASONTIMER"), Util.ConvertDetailCutTimeString(packet.remain_sec));
        }

        private void SetRankList(List<GuildRankListData> ranks) {
            GameObject obj = ResourcesMgr.LoadResource("UI/Guild/GuildRankList") as GameObject;
            // A null or empty list adds no rows.
            if(ranks != null && ranks.Count > 0) {
                for(int i = 0, count = ranks.Count; i < count; ++i) {
                    GuildRankListData rank = ranks[i];
                    dfControl control = list.AddPrefab(obj);

                    // Each row's children are matched by name; any other child keeps its prefab
                    // content.
                    for(int j = 0, jCount = control.Controls.Count; j < jCount; ++j) {
                        dfControl con = control.Controls[j];
                        switch(con.name) {
                            case "Icon":
                                dfSprite icon = con as dfSprite;
                                // Ranks 1 to 3 get their own icon; any other number, including 0
                                // or a negative one, uses the outside group icon.
                                switch(rank.rank_no) {
                                    case 1:
                                        icon.SpriteName = "Icon_BloodPact_FirstGroup";
                                        break;
                                    case 2:
                                        icon.SpriteName = "Icon_BloodPact_SecondGroup";
                                        break;
                                    case 3:
                                        icon.SpriteName = "Icon_BloodPact_ThirdGroup";
                                        break;
                                    default:
                                        icon.SpriteName = "Icon_BloodPact_OutsideGroup";
                                        break;
                                }
                                break;
                            case "Rank":
                                dfLabel rankNo = con as dfLabel;
                                rankNo.Text = rank.rank_no.ToString();
                                break;
                            case "Emblem":
                                dfSprite emblem = con as dfSprite;
                                emblem.SpriteName = Util.GetGuildEmblem(rank.emblem);
                                break;
                            case "Guild":
                                dfLabel guild = con as dfLabel;
                                guild.Text = rank.guild_name;
                                break;
                            case "Nickname":
                                dfLabel nickname = con as dfLabel;
                                nickname.Text = rank.master_name;
                                break;
                            case "Fame":
                                dfLabel fame = con as dfLabel;
                                fame.Text = Util.ConvertNumberForm(rank.guild_fame);
                                break;
                            case "Level":
                                dfLabel level = con as dfLabel;
                                // Level is shown as "Lv." followed by the guild level.
                                level.Text = Util.AppendString("Lv.", rank.guild_lev);
                                break;
                            case "Member":
                                dfLabel member = con as dfLabel;
                                member.Text = rank.member_count.ToString();
                                break;
                            case "Reward":
                                dfLabel label = con as dfLabel;
                                // The reward is looked up by rank number in the static guild rank
                                // data and shown as guild coin above gem, on two lines.
                                SDataGuildRank guildRank = SystemDataMgr.Instance.GuildRankMgr.Find(rank.rank_no);
                                label.Text = Util.AppendString(Util.SpriteMarkup("Icon_Guild_Coin_01"), Util.ConvertNumberForm(guildRank.RewardGuildCoin)
                                    , "\n", Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(guildRank.RewardGem));
                                break;
                        }
                    }
                }
            }
            // Only drops the local reference to the loaded prefab.
            obj = null;
        }

        public void Close() {
            Util.AllRemoveChildControl(list);
            panel.Hide();
        }
    }
}
