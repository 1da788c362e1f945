/*
 * Shows the guild's member list in a scroll panel and runs the rank actions offered on each row.
 * Select requests the members; the reply is cached in members and rendered by SetMemberList, which
 * sorts it and fills one prefab row per member. Each action button stores its row in member, opens
 * a two-button popup, and on confirmation sends a web request whose reply handler edits the cached
 * list in place, clears the panel, rebuilds every row and resets member to null. Every request is
 * preceded by EnableClose(false), and its reply handler calls EnableClose(true) first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
    public class GuildMemberTabControl : GuildTabControl
    {
        /// <summary>
        /// Cached member list from the last list reply. Every rebuild renders from it, and the
        /// action handlers change its entries in place instead of fetching the list again.
        /// </summary>
        private List<GuildMemberListData> members;
        /// <summary>
        /// Row chosen by the most recent action button, shared by the confirm popup, the web
        /// request and the reply handler. A second click before a reply replaces it, so the handler
        /// acts on whichever member was stored last.
        /// </summary>
        private GuildMemberListData member;

        public GuildMemberTabControl()
        {
        }

        public override void Wake()
        {
            // panel is inherited from GuildTabControl. The first dfScrollPanel found on this
            // object or its children receives the row prefabs.
            this.panel = base.GetComponentInChildren<dfScrollPanel>();
        }

        public override void Select()
        {
            // The request is asynchronous. Closing stays disabled until OnGetGuildMembers turns it
            // back on.
            WebController.Instance.GetGuildMembers(0, new Action<object>(this.OnGetGuildMembers<object>));
            CampMgr.Instance.EnableClose(false);
        }

        /// <summary>
        /// Re-enables closing before anything else, so a failed cast below does not leave closing
        /// disabled. An empty or null member list renders nothing.
        /// </summary>
        private void OnGetGuildMembers<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            Res_GuildMemberList res_GuildMemberList = data as Res_GuildMemberList;
            // Stored even when null. The action handlers read this field later.
            this.members = res_GuildMemberList.member;
            if (this.members != null && this.members.Count > 0)
            {
                this.SetMemberList(this.members);
            }
        }

        private void SetMemberList(List<GuildMemberListData> list)
        {
            // Captured once so that every row's "time ago" text is measured from the same instant.
            DateTime now = System.DateTime.Now;
            if (list != null && list.Count > 0)
            {
                // Loaded once and reused as the template for every row.
                GameObject gameObject = ResourcesMgr.LoadResource("UI/Guild/GuildMemberList") as GameObject;
                // Sorts the caller's list in place, which also reorders the cached members field.
                // Rows sort by ascending grade (0 master, 1 sub-master, 2 member, per the Class
                // labels), with ties broken by descending contribution. Example: (grade 2, 50),
                // (0, 10), (2, 90) becomes (0, 10), (2, 90), (2, 50).
                list.Sort(delegate (GuildMemberListData x, GuildMemberListData y)
                {
                    int num = x.grade.CompareTo(y.grade);
                    if (num == 0)
                    {
                        // Negating the comparison turns the contribution order into highest first.
                        num = -x.contribution.CompareTo(y.contribution);
                    }
                    return num;
                });
                for (int i = list.Count, j = 0; j < i; j++)
                {
                    GuildMemberListData guild_member = list[j];
                    dfControl dfControl = this.panel.AddPrefab(gameObject);
                    // Each child control of the row is matched by its name. Children with any
                    // other name are left as the prefab made them.
                    for (int k = dfControl.Controls.Count, l = 0; l < k; l++)
                    {
                        dfControl dfControl2 = dfControl.Controls[l];
                        string name;
                        dfLabel dfLabel;
                        dfLabel dfLabel2;
                        dfLabel dfLabel3;
                        dfLabel dfLabel4;
                        ButtonDataBinding buttonDataBinding;
                        dfButton dfButton;
                        ButtonDataBinding buttonDataBinding2;
                        ButtonDataBinding buttonDataBinding3;
                        ButtonDataBinding buttonDataBinding4;
                        ButtonDataBinding buttonDataBinding5;
                        switch (name = dfControl2.name)
                        {
                            case "Nickname":
                                dfLabel = (dfControl2 as dfLabel);
                                // Fills the localized LEVEL format with the character level, then
                                // appends a space and the character name.
                                dfLabel.Text = Util.AppendString(
                                    new object[]
                                    {
                                        string.Format(Util.LocalizedContentsString("LEVEL"), guild_member.character_lev),
                                        ' ',
                                        guild_member.character_name
                                    });
                                break;
                            case "Class":
                                dfLabel2 = (dfControl2 as dfLabel);
                                // A grade outside 0 to 2 matches no case and keeps the prefab's
                                // label text.
                                switch (guild_member.grade)
                                {
                                    case 0:
                                        {
                                            dfLabel2.Text = Util.LocalizedNameString("GUILDMASTER");
                                            break;
                                        }
                                    case 1:
                                        {
                                            dfLabel2.Text = Util.LocalizedNameString("GUILDSUBMASTER");
                                            break;
                                        }
                                    case 2:
                                        {
                                            dfLabel2.Text = Util.LocalizedNameString("GUILDMEMBER");
                                            break;
                                        }
                                }
                                break;
                            case "Contribution":
                                dfLabel3 = (dfControl2 as dfLabel);
                                dfLabel3.Text = Util.ConvertNumberForm(guild_member.contribution);
                                break;
                            case "Date":
                                dfLabel4 = (dfControl2 as dfLabel);
                                // The update time is converted to local time so it can be
                                // subtracted from DateTime.Now. The resulting TimeSpan is turned
                                // into relative text.
                                dfLabel4.Text = Util.ConvertTimesAgoString(now - guild_member.last_update_time.ToLocalTime());
                                break;
                            case "Delegate":
                                // Guild.grade is the viewer's own rank, since
                                // OnDelegateGuildMaster sets it to 2 after a handover. Only the
                                // master sees this button, and never on the master's own row.
                                if (GuildGUI.Instance.Guild.grade == 0 && guild_member.grade > 0)
                                {
                                    dfControl2.IsVisible = true;
                                    buttonDataBinding = dfControl2.GetComponent<ButtonDataBinding>();
                                    buttonDataBinding.data = guild_member;
                                    buttonDataBinding.click_binding = new Action<object>(this.DelegateGuildMaster<object>);
                                }
                                else
                                {
                                    dfControl2.IsVisible = false;
                                }
                                break;
                            case "Demotion":
                                // Uses the same visibility rule as Delegate. A grade-1 row gets a
                                // red demote button; any other non-master row gets a green promote
                                // button bound to the appointment flow.
                                if (GuildGUI.Instance.Guild.grade == 0 && guild_member.grade > 0)
                                {
                                    dfControl2.IsVisible = true;
                                    dfButton = (dfControl2 as dfButton);
                                    if (guild_member.grade == 1)
                                    {
                                        dfButton.Text = Util.LocalizedNameString("DEGRADE");
                                        dfButton.BackgroundSprite = "Button_Button_Red";
                                        buttonDataBinding2 = dfControl2.GetComponent<ButtonDataBinding>();
                                        buttonDataBinding2.data = guild_member;
                                        buttonDataBinding2.click_binding = new Action<object>(this.DemotionGuildViceMaster<object>);
                                    }
                                    else
                                    {
                                        dfButton.Text = Util.LocalizedNameString("PREFERMENT");
                                        dfButton.BackgroundSprite = "Button_Button_Green";
                                        buttonDataBinding3 = dfControl2.GetComponent<ButtonDataBinding>();
                                        buttonDataBinding3.data = guild_member;
                                        buttonDataBinding3.click_binding = new Action<object>(this.AppointGuildViceMaster<object>);
                                    }
                                }
                                else
                                {
                                    dfControl2.IsVisible = false;
                                }
                                break;
                            case "Expel":
                                // Visible when the viewer is master or sub-master and outranks the
                                // row, where a lower number means a higher rank. Example: a
                                // sub-master (1) can expel grade-2 rows but not the master (0) or
                                // another sub-master (1).
                                if (GuildGUI.Instance.Guild.grade <= 1 && GuildGUI.Instance.Guild.grade < guild_member.grade)
                                {
                                    dfControl2.IsVisible = true;
                                    buttonDataBinding4 = dfControl2.GetComponent<ButtonDataBinding>();
                                    buttonDataBinding4.data = guild_member;
                                    buttonDataBinding4.click_binding = new Action<object>(this.ExpelGuildMember<object>);
                                }
                                else
                                {
                                    dfControl2.IsVisible = false;
                                }
                                break;
                            case "Info":
                                // The viewer's own row hides its Info button. Every other row
                                // binds the button to ViewPlayer.
                                if (WebController.Instance.character_sn == guild_member.character_sn)
                                {
                                    dfControl2.IsVisible = false;
                                }
                                else
                                {
                                    buttonDataBinding5 = dfControl2.GetComponent<ButtonDataBinding>();
                                    buttonDataBinding5.data = guild_member;
                                    buttonDataBinding5.click_binding = new Action<object>(this.ViewPlayer<object>);
                                }
                                break;
                        }
                    }
                }
                gameObject = null;
            }
        }

        /// <summary>
        /// Stores the target member and opens a two-button popup. The popup is filled from the
        /// localized entry as name, contents, name, and the confirmation is routed to
        /// OnConfirmDelegateGuildMaster.
        /// </summary>
        private void DelegateGuildMaster<T>(T data)
        {
            this.member = (data as GuildMemberListData);
            SDataLocalize sDataLocalize = SystemDataMgr.Instance.LocalizeMgr.Find("DELEGATEGUILDMASTERPOPUP");
            string[] data2 = new string[]
            {
                sDataLocalize.Name,
                sDataLocalize.Contents,
                sDataLocalize.Name
            };
            Popup popup = PopupMgr.AddPopup(PopupType.TWO, new Action<bool>(this.OnConfirmDelegateGuildMaster));
            popup.SetData(data2);
        }

        private void OnConfirmDelegateGuildMaster(bool is_ok)
        {
            if (is_ok)
            {
                // The request is sent only on confirmation. On cancel, member keeps the chosen row
                // until the next action replaces it.
                WebController.Instance.DelegateGuildMaster(this.member.character_sn, new Action<object>(this.OnDelegateGuildMaster<object>));
                CampMgr.Instance.EnableClose(false);
            }
        }

        /// <summary>
        /// Applies the handover to the local copies instead of refetching. The viewer's guild grade
        /// becomes 2 and master_name becomes the chosen member's name; in the list, the chosen row
        /// becomes 0 and the viewer's own row becomes 2.
        /// </summary>
        private void OnDelegateGuildMaster<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            GuildGUI.Instance.Guild.master_name = this.member.character_name;
            GuildGUI.Instance.Guild.grade = 2;
            for (int i = this.members.Count, j = 0; j < i; j++)
            {
                GuildMemberListData guildMemberListData = this.members[j];
                // Reference comparison works because member is the same object from members that
                // was bound to the row's button.
                if (guildMemberListData == this.member)
                {
                    guildMemberListData.grade = 0;
                }
                if (WebController.Instance.character_sn == guildMemberListData.character_sn)
                {
                    guildMemberListData.grade = 2;
                }
            }
            // The old rows must be removed first, or the rebuild would add a second set.
            // SetMemberList sorts again, so the new master moves to the top.
            Util.AllRemoveChildControl(this.panel);
            this.SetMemberList(this.members);
            this.member = null;
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("DELEGATEGUILDMASTER"));
        }

        private void ExpelGuildMember<T>(T data)
        {
            // Follows the same popup pattern as DelegateGuildMaster, with the deport text.
            this.member = (data as GuildMemberListData);
            SDataLocalize sDataLocalize = SystemDataMgr.Instance.LocalizeMgr.Find("DEPORTGUILDPOPUP");
            string[] data2 = new string[]
            {
                sDataLocalize.Name,
                sDataLocalize.Contents,
                sDataLocalize.Name
            };
            Popup popup = PopupMgr.AddPopup(PopupType.TWO, new Action<bool>(this.OnConfirmExpelGuildMember));
            popup.SetData(data2);
        }

        private void OnConfirmExpelGuildMember(bool is_ok)
        {
            if (is_ok)
            {
                // Sends the expulsion for the stored member's serial number.
                WebController.Instance.ExpelGuildMember(this.member.character_sn, new Action<object>(this.OnExpelGuildMember<object>));
                CampMgr.Instance.EnableClose(false);
            }
        }

        private void OnExpelGuildMember<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            // Removes the entry by reference and lowers the guild's member count to match, so the
            // rebuilt list no longer shows that row.
            this.members.Remove(this.member);
            GuildGUI.Instance.Guild.member_count--;
            Util.AllRemoveChildControl(this.panel);
            this.SetMemberList(this.members);
            this.member = null;
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("DEPORTEDGUILD"));
        }

        private void AppointGuildViceMaster<T>(T data)
        {
            // Follows the same popup pattern, with the sub-master promotion text.
            this.member = (data as GuildMemberListData);
            SDataLocalize sDataLocalize = SystemDataMgr.Instance.LocalizeMgr.Find("PREFERMENTGUILDSUBMASTERPOPUP");
            string[] data2 = new string[]
            {
                sDataLocalize.Name,
                sDataLocalize.Contents,
                sDataLocalize.Name
            };
            Popup popup = PopupMgr.AddPopup(PopupType.TWO, new Action<bool>(this.OnConfirmAppointGuildViceMaster));
            popup.SetData(data2);
        }

        private void OnConfirmAppointGuildViceMaster(bool is_ok)
        {
            if (is_ok)
            {
                // Closing is disabled here before the request is sent, the reverse order of the
                // delegate and expel paths. Either way, closing stays off until the reply arrives.
                CampMgr.Instance.EnableClose(false);
                WebController.Instance.AppointGuildViceMaster(this.member.character_sn, new Action<object>(this.OnAppointGuildViceMaster<object>));
            }
        }

        private void OnAppointGuildViceMaster<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            // Only the stored member's entry changes, to grade 1. The rebuild then sorts it into
            // the sub-master group and swaps its button to demote.
            for (int i = this.members.Count, j = 0; j < i; j++)
            {
                GuildMemberListData guildMemberListData = this.members[j];
                if (guildMemberListData == this.member)
                {
                    guildMemberListData.grade = 1;
                }
            }
            Util.AllRemoveChildControl(this.panel);
            this.SetMemberList(this.members);
            this.member = null;
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("PREFERMENTGUILDSUBMASTER"));
        }

        private void DemotionGuildViceMaster<T>(T data)
        {
            // Follows the same popup pattern, with the sub-master demotion text.
            this.member = (data as GuildMemberListData);
            SDataLocalize sDataLocalize = SystemDataMgr.Instance.LocalizeMgr.Find("DEGRADEGUILDSUBMASTERPOPUP");
            string[] data2 = new string[]
            {
                sDataLocalize.Name,
                sDataLocalize.Contents,
                sDataLocalize.Name
            };
            Popup popup = PopupMgr.AddPopup(PopupType.TWO, new Action<bool>(this.OnConfirmDemotionGuildViceMaster));
            popup.SetData(data2);
        }

        private void OnConfirmDemotionGuildViceMaster(bool is_ok)
        {
            if (is_ok)
            {
                CampMgr.Instance.EnableClose(false);
                WebController.Instance.DemotionGuildViceMaster(this.member.character_sn, new Action<object>(this.OnDemotionGuildViceMaster<object>));
            }
        }

        private void OnDemotionGuildViceMaster<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            for (int i = this.members.Count, j = 0; j < i; j++)
            {
                GuildMemberListData guildMemberListData = this.members[j];
                if (guildMemberListData == this.member)
                {
                    // The demoted entry returns to grade 2. After the rebuild, its button offers
                    // promotion again.
                    guildMemberListData.grade = 2;
                }
            }
            Util.AllRemoveChildControl(this.panel);
            this.SetMemberList(this.members);
            this.member = null;
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("DEGRADEGUILDSUBMASTER"));
        }

        /// <summary>
        /// Needs no confirmation popup. It requests the other character's data as soon as the
        /// button is clicked.
        /// </summary>
        private void ViewPlayer<T>(T data)
        {
            this.member = (data as GuildMemberListData);
            WebController.Instance.GetFriendsInfo(this.member.character_sn, new Action<object>(this.OnViewPlayer<object>));
            CampMgr.Instance.EnableClose(false);
        }

        private void OnViewPlayer<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            Res_GetOtherCharacterData res_GetOtherCharacterData = data as Res_GetOtherCharacterData;
            // Hands the returned character data to UserInformation, passing null as the second
            // argument, then clears the stored member.
            UserInformation.Instance.Init(res_GetOtherCharacterData.character_data, null);
            this.member = null;
        }
    }
}
