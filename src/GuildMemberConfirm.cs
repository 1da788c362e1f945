/*
 * Shows another guild's member list, titled with the guild name passed to Show, and opens a
 * member's character info on request. Init asks the server for the members of the guild with the
 * given serial number and blocks closing until the response arrives. The response is sorted and
 * turned into rows. Each row's Info button fetches that character's data and passes it to
 * UserInformation, again blocking close while it waits.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BMNet;

namespace Ire {
    public class GuildMemberConfirm : MonoBehaviour {
        public dfPanel panel;

        public dfScrollPanel list;

        public dfLabel title;

        private GuildMemberListData member;

        public void Show(int sn, string name) {
            panel.Show();
            title.Text = string.Format(Util.LocalizedContentsString("GUILDMEMBERLISTTITLE"), Util.AppendString("[color #658CFF][", name, "][/color]"));
            Init(sn);
        }

        private void Init(int sn) {
            WebController.Instance.GetGuildMembers(sn, OnGetGuildMembers);
            CampMgr.Instance.EnableClose(false);
        }

        private void OnGetGuildMembers<T>(T data) {
            CampMgr.Instance.EnableClose(true);
            Res_OtherGuildMemberList packet = data as Res_OtherGuildMemberList;
            // A null or empty member list adds no rows; closing is re-enabled first either way.
            if(packet.member != null && packet.member.Count > 0) {
                SetMemberList(packet.member);
            }
        }

        private void SetMemberList(List<GuildMemberListData> list) {
            // Read once, so every row's elapsed time is measured from the same moment.
            DateTime now = DateTime.Now;
            GameObject obj = ResourcesMgr.LoadResource("UI/Guild/GuildMemberList2") as GameObject;

            // Orders by grade ascending, then higher contribution first, then higher character
            // level first. E.g. two members of the same grade with 500 and 300 contribution appear
            // as 500 then 300.
            list.Sort(delegate(GuildMemberListData x, GuildMemberListData y) {
                int comparison = x.grade.CompareTo(y.grade);
                if (comparison == 0){
                    comparison = -x.contribution.CompareTo(y.contribution);
                }
                if (comparison == 0){
                    comparison = -x.character_lev.CompareTo(y.character_lev);
                }
                return comparison;
            });

            for(int i = 0, count = list.Count; i < count; ++i) {
                GuildMemberListData data = list[i];
                dfControl control = this.list.AddPrefab(obj);

                for(int j = 0, jCount = control.Controls.Count; j < jCount; ++j) {
                    dfControl con = control.Controls[j];
                    switch(con.name) {
                        case "Nickname":
                            dfLabel nickname = con as dfLabel;
                            nickname.Text = Util.AppendString(string.Format(Util.LocalizedContentsString("LEVEL"), data.character_lev), ' ', data.character_name);
                            break;
                        case "Class":
                            dfLabel classTitle = con as dfLabel;
                            switch((GuildGradeType)data.grade) {
                                case GuildGradeType.GuildMaster:
                                    classTitle.Text = Util.LocalizedNameString("GUILDMASTER");
                                    break;
                                case GuildGradeType.GuildSubMaster:
                                    classTitle.Text = Util.LocalizedNameString("GUILDSUBMASTER");
                                    break;
                                case GuildGradeType.GuildMember:
                                    classTitle.Text = Util.LocalizedNameString("GUILDMEMBER");
                                    break;
                            }
                            break;
                        case "Contribution":
                            dfLabel contribution = con as dfLabel;
                            contribution.Text = Util.ConvertNumberForm(data.contribution);
                            break;
                        case "Date":
                            dfLabel date = con as dfLabel;
                            // last_update_time is converted to local time to match DateTime.Now
                            // before the difference is formatted.
                            date.Text = Util.ConvertTimesAgoString(now - data.last_update_time.ToLocalTime());
                            break;
                        case "Info":
                            // The player's own character gets no Info button.
                            if(WebController.Instance.character_sn == data.character_sn) {
                                con.IsVisible = false;
                            } else {
                                ButtonDataBinding binding = con.GetComponent<ButtonDataBinding>();
                                binding.data = data;
                                binding.click_binding = ViewPlayer;
                            }
                            break;
                    }
                }
            }
            obj = null;
        }

        private void ViewPlayer<T>(T data) {
            // Cast with as from the button's bound data; its character_sn picks the character to
            // fetch.
            member = data as GuildMemberListData;
            WebController.Instance.GetFriendsInfo(member.character_sn, OnViewPlayer);
            CampMgr.Instance.EnableClose(false);
        }

        private void OnViewPlayer<T>(T data) {
            CampMgr.Instance.EnableClose(true);
            Res_GetOtherCharacterData packet = data as Res_GetOtherCharacterData;
            UserInformation.Instance.Init(packet.character_data);
            // Cleared once the info has been handed to UserInformation.
            this.member = null;
        }

        /// <summary>
        /// Removes the rows so the next Show starts from an empty list.
        /// </summary>
        public void Colose() {
            Util.AllRemoveChildControl(list);
            panel.Hide();
        }
    }
}
