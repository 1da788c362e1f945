/*
 * Shows and manages the player's own guild. Select fills the labels from the shared
 * GuildGUI.Instance.Guild object and starts a one-second countdown until attendance is allowed.
 * Action methods open confirm panels or popups, or send web requests. The reply handlers update
 * the shared Guild object and redraw the affected labels. Several requests turn off camp closing
 * with EnableClose(false), and their replies turn it back on. The guild grade gates actions: grade
 * 0 or 1 sees the management buttons, and only grade 0 disbands the guild.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class GuildInfoTabControl : GuildTabControl
    {
        // Guild Info
        public dfSprite guildEmblem;
        public dfLabel guildName;
        public dfLabel guildLevel;
        public dfLabel guildMaster;
        public dfLabel guildMembers;
        public dfLabel guildNotice;
        public dfLabel guildCoin;
        public dfLabel guildRank;
        public dfLabel guildPoint;
        public dfLabel guildBuff;
        public dfLabel guildBuffTime;
        public dfButton guildAttendance;
        public dfButton extendButton;
        public dfButton acceptButton;
        public dfButton introduceButton;
        public dfButton leaveButton;
        public dfControl noticeModify;
        // Guild Actions
        public DonateGuildCoin donate = null;
        public AcceptGuildMember accept = null;
        public GuildRankConfirm rankConfirm = null;
        public GuildRankRewardConfirm rankRewardConfirm = null;
        public GuildLevelRewardConfirm levelRewardConfirm = null;
        public GuildCalculateRewardConfirm calculateConfirm = null;
        public RewardConfirm reward_confirm = null;

        /// <summary>
        /// When set, Unselect sends the current notice text and clears the flag.
        /// </summary>
        private bool changedNotice = false;

        #region attandance
        /// <summary>
        /// Seconds left until attendance is allowed, counted down once per second by
        /// CheckAttandance.
        /// </summary>
        private int attandanceSec = 0;
        /// <summary>
        /// Holds the running countdown so Unselect can stop it.
        /// </summary>
        private IEnumerator Attandance;
        
        #endregion

        public GuildInfoTabControl() : base()
        {
        }

        public override void Select()
        {
            BMNet.Res_GuildInfo guild = GuildGUI.Instance.Guild;
            guildEmblem.SpriteName = Util.GetGuildEmblem(Player.Instance.Emblem);
            guildName.Text = guild.guild_name;
            guildMaster.Text = string.Format(Util.LocalizedContentsString("GUILDMASTER"), guild.master_name);
            guildMembers.Text = string.Format(Util.LocalizedContentsString("GUILDMEMBER"), guild.member_count, guild.limit_count);
            guildNotice.Text = guild.notice;
            SDataGuildLevel level = SystemDataMgr.Instance.GuildLevelMgr.Find(guild.guild_lev);
            guildCoin.Text = Util.AppendString(Util.ConvertNumberForm(guild.coin)," / ",Util.ConvertNumberForm(level.LimitGuildCoin));
            // A positive rank_no shows the rank number, 0 shows "-", and a negative value shows
            // the season-end text.
            if(guild.rank_no > 0)
            {
                guildRank.Text = string.Format(Util.LocalizedContentsString("RANK"), guild.rank_no);
            }
            else if(guild.rank_no == 0)
            {
                guildRank.Text = "-";
            }
            else
            {
                guildRank.Text = Util.LocalizedNameString("GUILDRANKSEASONEND");
            }
            guildPoint.Text = Util.AppendString('(',Util.ConvertNumberForm(guild.fame),')');
            // The management buttons appear only for grade 0 or 1.
            introduceButton.IsVisible = acceptButton.IsVisible = noticeModify.IsVisible = extendButton.IsVisible
                = (guild.grade <= 1);
            // Grade 0 gets the disband label; every other grade gets the quit label.
            leaveButton.Text = (guild.grade == 0) ? Util.LocalizedNameString("BREAKUPGUILD") : Util.LocalizedNameString("QUITGUILD");
            // Pending post entries open the calculation confirm first; closing it calls
            // OnCloseCalculate to redraw coin and fame.
            if(guild.post != null && guild.post.Count > 0) {
                calculateConfirm.Show(OnCloseCalculate);
            }

            // For example, an attend_time of 3600 makes the countdown run 3600 one-second steps
            // before Attendance is accepted.
            attandanceSec = guild.attend_time;
            Attandance = CheckAttandance();
            StartCoroutine(Attandance);
        }

        private void OnCloseCalculate()
        {
            BMNet.Res_GuildInfo guild = GuildGUI.Instance.Guild;
            SDataGuildLevel level = SystemDataMgr.Instance.GuildLevelMgr.Find(guild.guild_lev);
            guildCoin.Text = Util.AppendString(Util.ConvertNumberForm(guild.coin), " / ", Util.ConvertNumberForm(level.LimitGuildCoin));
            guildPoint.Text = Util.AppendString('(', Util.ConvertNumberForm(guild.fame), ')');
        }

        public void ChangeNotice()
        {
            // Only grade 0 or 1 may edit the notice.
            if(GuildGUI.Instance.Guild.grade <= 1)
            {
                guildNotice.LeaveFocus += OnEndChangeNotice;
                guildNotice.LostFocus += OnEndChangeNotice;
                StartCoroutine(Util.GetInputString(guildNotice.Text, true, OnChangedText));
            }
        }

        private void OnChangedText(string text)
        {
            // A request is sent only when the new text passes the block check and differs from the
            // current notice.
            if(!Util.IsBlockText(false, text) && !string.Equals(guildNotice.Text, text))
            {
                guildNotice.Text = text;
                CampMgr.Instance.EnableClose(false);
                WebController.Instance.ChangeGuildNotice(guildNotice.Text, OnChangeGuildNotice<object>);
            }
        }
        
        private void OnEndChangeNotice(dfControl control, dfFocusEventArgs args)
        {
        }

        public void ExtendMemberLimit()
        {
            // A null next tier means the member limit is already at its highest, so the method
            // stops with a toast.
            SDataGuildMemberLimit next = SystemDataMgr.Instance.GuildMemberLimitMgr.FindNext(GuildGUI.Instance.Guild.limit_count);
            if(next == null)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("ALREADY_EXTENDED_TO_MAX"));
                return;
            }
            SDataGuildMemberLimit find = SystemDataMgr.Instance.GuildMemberLimitMgr.Find(GuildGUI.Instance.Guild.limit_count);
            string[] pop_data = new string[3];
            SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("GUILDMEMBEREXPANSIONPOPUP");
            pop_data[0] = localize.Name;
            // The popup body is formatted with the current tier's limit and the next tier's limit.
            pop_data[1] = string.Format(localize.Contents, find.MemberLimit, next.MemberLimit);
            // The cost shown is the GuildCoin value of the current tier, the same value checked on
            // confirm and deducted on reply.
            pop_data[2] = Util.AppendString(Util.LocalizedNameString("EXPANSIONGUILD"),'\n',Util.SpriteMarkup("Icon_Guild_Coin_01"),Util.ConvertNumberForm(find.GuildCoin));
            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmExtendMemberLimit);
            popup.SetData(pop_data);
        }

        private void OnConfirmExtendMemberLimit(bool is_ok)
        {
            if(is_ok)
            {
                SDataGuildMemberLimit limit = SystemDataMgr.Instance.GuildMemberLimitMgr.Find(GuildGUI.Instance.Guild.limit_count);
                // The coin check is made locally before the request is sent.
                if(GuildGUI.Instance.Guild.coin < limit.GuildCoin)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGE_GUILD_COIN"));
                    return;
                }
                WebController.Instance.ExtendGuildMember(OnExtendMemberLimit<object>);
            }
        }

        private void OnExtendMemberLimit<T>(T data)
        {
            // Both tiers are looked up before limit_count changes, because both lookups are keyed
            // on the old limit. For example, a limit of 20 whose tier costs 500, with a next limit
            // of 25, turns 1200 coins into 700 and the limit into 25.
            SDataGuildMemberLimit next = SystemDataMgr.Instance.GuildMemberLimitMgr.FindNext(GuildGUI.Instance.Guild.limit_count);
            SDataGuildMemberLimit find = SystemDataMgr.Instance.GuildMemberLimitMgr.Find(GuildGUI.Instance.Guild.limit_count);
            GuildGUI.Instance.Guild.limit_count = next.MemberLimit;
            GuildGUI.Instance.Guild.coin -= find.GuildCoin;
            guildMembers.Text = string.Format(Util.LocalizedContentsString("GUILDMEMBER"), GuildGUI.Instance.Guild.member_count, GuildGUI.Instance.Guild.limit_count);
            SDataGuildLevel level = SystemDataMgr.Instance.GuildLevelMgr.Find(GuildGUI.Instance.Guild.guild_lev);
            guildCoin.Text = Util.AppendString(Util.ConvertNumberForm(GuildGUI.Instance.Guild.coin), " / ", Util.ConvertNumberForm(level.LimitGuildCoin));
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXTENDINGGUILDMEMBERLIMIT"));
        }

        private IEnumerator CheckAttandance()
        {
            // The loop ends at 0, which is when Attendance starts sending the request.
            while(attandanceSec > 0)
            {
                yield return new WaitForSeconds(1f);
                attandanceSec--;
            }
        }

        public void Attendance()
        {
            if(attandanceSec <= 0)
            {
                CampMgr.Instance.EnableClose(false);
                WebController.Instance.AttendanceGulid(OnAttendance<object>);
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CAN_NOT_ATTENDANCE_TO_GUILD"));
            }
        }

        private void OnAttendance<T>(T data)
        {
            Res_GuildAttend data2 = data as Res_GuildAttend;
            BMNet.Res_GuildInfo guild = GuildGUI.Instance.Guild;
            // The local attendance time is set to 86400 seconds, one day, and the reply's
            // contribution is added to the guild's fame.
            guild.attend_time = 86400;
            guild.fame += data2.contribution;
            guildPoint.Text = Util.AppendString('(', Util.ConvertNumberForm(guild.fame),')');
            CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("SUCCESSGUILDATTENDANCE"), data2.contribution));
            CampMgr.Instance.EnableClose(true);
        }

        public void LevelReward()
        {
            levelRewardConfirm.Show();
            // Closing the camp view while the panel is open goes through CloseLevelReward, which
            // also redraws coin and fame.
            CampMgr.Instance.SetCloseAction(CloseLevelReward);
        }

        private void CloseLevelReward()
        {
            levelRewardConfirm.Close();
            SDataGuildLevel level = SystemDataMgr.Instance.GuildLevelMgr.Find(GuildGUI.Instance.Guild.guild_lev);
            guildCoin.Text = Util.AppendString(Util.ConvertNumberForm(GuildGUI.Instance.Guild.coin), " / ", Util.ConvertNumberForm(level.LimitGuildCoin));
            guildPoint.Text = Util.AppendString('(', Util.ConvertNumberForm(GuildGUI.Instance.Guild.fame), ')');
        }

        private void OnLevelReward<T>(T data)
        {
            BMNet.Res_GuildLevelReward reward = data as BMNet.Res_GuildLevelReward;
            reward_confirm.Init(reward.item_list, (Action)null);
        }

        public void AcceptJoin()
        {
            accept.Show();
            // Closing goes through CloseAcceptJoin, which redraws the member count after the panel
            // shuts.
            CampMgr.Instance.SetCloseAction(CloseAcceptJoin);
        }

        private void CloseAcceptJoin()
        {
            accept.Close();
            guildMembers.Text = string.Format(Util.LocalizedContentsString("GUILDMEMBER"), GuildGUI.Instance.Guild.member_count, GuildGUI.Instance.Guild.limit_count);
        }

        public void ChangeIntroduce()
        {
            PopupMgr.AddPopup(PopupType.GUILDINTRODUCE, OnChangeIntroduce);
        }

        private void OnChangeIntroduce(bool is_ok)
        {
            if(is_ok)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CHANGEDGUILDINTRO"));
            }
        }
        
        public void Leave()
        {
            // The grade 0 member may disband only when alone in the guild; otherwise a toast
            // refuses.
            if(GuildGUI.Instance.Guild.grade == 0)
            {
                if(GuildGUI.Instance.Guild.member_count > 1)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANNOTBREAKUPGUILD"));
                }
                else
                {
                    SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("BREAKUPGUILDPOPUP");
                    string[] pop_data = new string[3];
                    pop_data[0] = localize.Name;
                    pop_data[1] = localize.Contents;
                    pop_data[2] = localize.Name;
                    Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmLeave);
                    popup.SetData(pop_data);
                }
            }
            else
            {
                SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("POPUPGUILDQUIT");
                string[] pop_data = new string[3];
                pop_data[0] = localize.Name;
                pop_data[1] = localize.Contents;
                pop_data[2] = localize.Name;
                Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmLeave);
                popup.SetData(pop_data);
            }
        }

        private void OnConfirmLeave(bool is_ok)
        {
            if(is_ok)
            {
                CampMgr.Instance.EnableClose(false);
                // Grade 0 deletes the guild; every other grade leaves it. Both paths reply to
                // OnLeave.
                if(GuildGUI.Instance.Guild.grade == 0)
                {
                    WebController.Instance.DeleteGuild(OnLeave<object>);
                }
                else
                {
                    WebController.Instance.LeaveGuild(OnLeave<object>);
                }
            }
        }

        private void OnLeave<T>(T packet)
        {
            // After leaving, the guild chat channel is closed, GuildGUI is told to leave, camp
            // closing is turned back on and the guild list is shown.
            ChatMgr.LeaveChannel(ChatMgr.ChannelType.Guild);
            GuildGUI.Instance.Leave();
            CampMgr.Instance.EnableClose(true);
            GuildGUI.Instance.SetGuildList();
        }

        public void Donate()
        {
            // Donation needs player level 30 or higher.
            if(Player.Instance.Level < 30)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CAN_NOT_DONATION_LOW_LEVEL"));
                return;
            }
            donate.Show();
            CampMgr.Instance.SetCloseAction(CloseDonate);
        }

        public void OnDonate(int donate)
        {
            // Each donated coin adds 5 fame. For example, 200 coins adds 200 to coin and 1000 to
            // fame. The labels are redrawn later in CloseDonate.
            int add_point = donate * 5;
            GuildGUI.Instance.Guild.coin += donate;
            GuildGUI.Instance.Guild.fame += add_point;
            CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("SUCCESSGUILDDONATION"),add_point));
        }

        public void CloseDonate()
        {
            // The close action is cleared before the panel closes.
            CampMgr.Instance.SetCloseAction(null);
            donate.Close();
            BMNet.Res_GuildInfo guild = GuildGUI.Instance.Guild;
            SDataGuildLevel level = SystemDataMgr.Instance.GuildLevelMgr.Find(guild.guild_lev);
            guildCoin.Text = Util.AppendString(Util.ConvertNumberForm(guild.coin), " / ", Util.ConvertNumberForm(level.LimitGuildCoin));
            guildPoint.Text = Util.AppendString('(', Util.ConvertNumberForm(guild.fame), ')');
        }

        public void Rank()
        {
            rankConfirm.Show();
            CampMgr.Instance.SetCloseAction(CloseRank);
        }

        private void CloseRank()
        {
            rankConfirm.Close();
        }

        public void RankReward()
        {
            rankRewardConfirm.Show();
            CampMgr.Instance.SetCloseAction(CloseRankReward);
        }

        private void CloseRankReward()
        {
            rankRewardConfirm.Close();
        }

        public void ChangeBuff()
        {
        }

        public override void Unselect()
        {
            if(changedNotice)
            {
                WebController.Instance.ChangeGuildNotice(guildNotice.Text, OnChangeGuildNotice<object>);
                changedNotice = false;
            }
            // Stops the countdown started in Select and drops the reference.
            StopCoroutine(Attandance);
            Attandance = null;
        }

        private void OnChangeGuildNotice<T>(T data)
        {
            // Shared reply for notice changes; it turns camp closing back on.
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("CHANGEDGUILDNOTICE"));
            CampMgr.Instance.EnableClose(true);
        }
    }
}
