/*
 * Lists guilds the player can ask to join. Init loads the row prefab. The first Select fetches the
 * guild list and caches it, and later selections rebuild the rows from the cache. Each row's child
 * controls are filled by name, and its Join and Members buttons carry that row's guild. A search
 * sends words of 2 to 16 characters to the server and otherwise restores the cached list. A join
 * request removes the guild from the cache and redraws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    public class GuildListTabControl : GuildTabControl
    {
        public dfTextbox text;
        public dfButton button;
        public GuildMemberConfirm memberConfirm;

        /// <summary>
        /// The cached server list; null means it has not been fetched yet, or was cleared.
        /// </summary>
        private List<GuildListData> list = null;

        private GameObject prefab = null;

        /// <summary>
        /// The guild of the last join request, kept so the reply can remove it from the cache.
        /// </summary>
        private GuildListData guild = null;

        public GuildListTabControl() : base()
        {
        }

        public override void Wake()
        {
            // The scroll panel is taken from the children rather than from this object.
            panel = GetComponentInChildren<dfScrollPanel>();
        }

        public override void Init()
        {
            prefab = ResourcesMgr.LoadResource("UI/Guild/GuildList") as GameObject;
            base.Init();
        }

        public override void Select()
        {
            text.Text = Util.LocalizedContentsString("GUILDLIST");
            // The first selection asks the server and keeps camp closing off until the reply;
            // base.Select then runs from the reply handler.
            if(list == null)
            {
                WebController.Instance.GetGuildList(OnGetGuildList<object>);
                CampMgr.Instance.EnableClose(false);
            }
            else
            {
                SetGuildList(list);
                base.Select();
            }
        }

        private void OnGetGuildList<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            Res_GuildList _data = data as Res_GuildList;
            list = _data.guild_list;
            // Rows are drawn only if the panel is still visible. Otherwise the list is just cached
            // for the next Select.
            if(panel.IsVisible)
            {
                SetGuildList(list);
                base.Select();
            }
        }

        private void SetGuildList(List<GuildListData> list)
        {
            // Rows are appended to whatever the panel holds. The search and join paths remove
            // existing children first.
            panel.ScrollToTop();
            // A null or empty list adds no rows.
            if(list != null && list.Count > 0)
            {
                int count = list.Count;
                for(int i = 0; i < count; i++)
                {
                    GuildListData guild = list[i];
                    dfControl control = panel.AddPrefab(prefab);
                    int childCount = control.Controls.Count;
                    for(int j = 0;  j < childCount; j++)
                    {
                        dfControl child = control.Controls[j];
                        switch(child.name)
                        {
                        case "Emblem":
                            dfSprite emblem = child as dfSprite;
                            emblem.SpriteName = Util.GetGuildEmblem(guild.emblem);
                            break;
                        case "Name":
                            dfLabel name = child as dfLabel;
                            // The row title is the guild name followed by the formatted master
                            // text in parentheses.
                            name.Text = Util.AppendString(guild.name, " (", string.Format(Util.LocalizedContentsString("GUILDMASTER"), guild.master_name), ')');
                            break;
                        case "Condition":
                            dfLabel condition = child as dfLabel;
                            condition.Text = guild.info;
                            break;
                        case "Member":
                            dfLabel member = child as dfLabel;
                            member.Text = Util.AppendString(guild.now_member, " / ", guild.max_member);
                            break;
                        case "Join":
                            ButtonDataBinding join = child.GetComponent<ButtonDataBinding>();
                            join.data = guild;
                            // The button binding stores this row's guild with JoinGuild as its
                            // handler; Members does the same with GuildMember.
                            join.click_binding = JoinGuild;
                            break;
                        case "Members":
                            ButtonDataBinding members = child.GetComponent<ButtonDataBinding>();
                            members.data = guild;
                            members.click_binding = GuildMember;
                            break;
                        }
                    }
                }
            }
        }

        public void SearchGuildList()
        {
            // An empty search word restores the full cached list and shows a warning.
            if(string.IsNullOrEmpty(text.Text))
            {
                Util.AllRemoveChildControl(panel);
                SetGuildList(list);
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONG_SEARCH_WORD"));
                return;
            }
            // Only words of 2 to 16 characters are sent. For example, "ab" is searched, while "a"
            // restores the cached list.
            if(text.Text.Length >= 2 && text.Text.Length <= 16)
            {
                CampMgr.Instance.EnableClose(false);
                WebController.Instance.SearchGuild(text.Text, OnSearchGuildList<object>);
            }
            else
            {
                Util.AllRemoveChildControl(panel);
                SetGuildList(list);
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("WRONG_SEARCH_WORD"));
            }
        }

        private void OnSearchGuildList<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            Res_GuildSearch search = data as Res_GuildSearch;
            Util.AllRemoveChildControl(panel);
            // Search results replace the rows but leave the cached list unchanged.
            SetGuildList(search.guild_list);
        }

        private void JoinGuild(object data)
        {
            guild = data as GuildListData;
            CampMgr.Instance.EnableClose(false);
            WebController.Instance.JoinGuild(guild.guild_sn, OnJoinGuild<object>);
        }

        private void OnJoinGuild<T>(T data)
        {
            CampMgr.Instance.EnableClose(true);
            // The requested guild is dropped from the cache, so it disappears from the redrawn
            // list.
            if(list.Contains(guild))
            {
                list.Remove(guild);
            }
            Util.AllRemoveChildControl(panel);
            SetGuildList(list);
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("SENDJOINREQUEST"));
        }

        private void GuildMember(object data)
        {
            GuildListData guild = data as GuildListData;
            memberConfirm.Show(guild.guild_sn, guild.name);
        }

        /// <summary>
        /// Releases the prefab and the cached list, so the next Select fetches from the server
        /// again.
        /// </summary>
        public override void Clear()
        {
            prefab = null;
            list.Clear();
            list = null;
            base.Clear();
        }
    }
}
