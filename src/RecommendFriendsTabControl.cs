/*
 * Shows server-recommended players and a nickname search inside the friends tab framework. Select
 * asks WebController for the recommendation list, and OnSetList forwards the response to SetList.
 * SetList spawns one row prefab per player and binds its Info and Request buttons to callbacks.
 * FindFriend runs a nickname search when the textbox holds real input and otherwise reloads the
 * recommendations; a search hit is shown as a one-row list. Sending a friend request rebuilds the
 * list from the request data the server returns.
 */
namespace Ire
{
    using System;
    using System.Collections.Generic;
    using BMNet;
    using UnityEngine;

    public class RecommendFriendsTabControl : FriendsTabControl
    {
        #region [Inspector]
        [SerializeField]
        public dfTextbox nickname;
        [SerializeField]
        public dfButton search;
        #endregion

        #region [public]
        public RecommendFriendsTabControl()
        {
        }
        #endregion

        #region [protected]
        /// <summary>
        /// The search controls stay hidden until the tab is selected.
        /// </summary>
        public override void Init()
        {
            this.nickname.IsVisible = false;
            this.search.IsVisible = false;
            base.Init();
        }

        public override void Select()
        {
            base.Select();
            // The list arrives asynchronously through OnSetList, while the textbox and button are
            // shown right away and the textbox is filled with the localized placeholder.
            WebController.Instance.GetRecommendFriends(new Action<object>(this.OnSetList));
            this.nickname.IsVisible = true;
            this.search.IsVisible = true;
            this.nickname.Text = Util.LocalizedContentsString("RECOMMENDFRIENDS");
        }

        protected override void OnSetList(object data)
        {
            // A null response leaves the current list as it is.
            if (data == null)
            {
                return;
            }
            Res_FriendRecommendList _res = data as Res_FriendRecommendList;
            SetList(_res.recommend_data);
        }
        #endregion

        #region [public]
        public void FindFriend()
        {
            // The localized placeholder counts as empty input, so submitting it reloads the
            // recommendations instead of searching for that text.
            if (!string.IsNullOrEmpty(this.nickname.Text) && (this.nickname.Text != Util.LocalizedContentsString("RECOMMENDFRIENDS")))
            {
                WebController.Instance.FindFriend(this.nickname.Text, new Action<object>(this.OnFindFriend<object>));
            }
            else
            {
                this.Select();
            }
        }
        #endregion

        #region [private]
        private void OnFindFriend<T>(T data)
        {
            // The single search result is wrapped in a list so it can reuse SetList.
            Res_FriendSearch _res = data as Res_FriendSearch;
            List<FriendsData> friends = new List<FriendsData>();
            friends.Add(_res.search_data);
            this.SetList(friends);
        }
        #endregion

        #region [public]
        public override void SetList(List<FriendsData> friends)
        {
            int _count;
            int _index;
            // Captured once so that every row's last-login age is measured from the same moment.
            DateTime _now = System.DateTime.Now;
            GameObject _prefab = ResourcesMgr.LoadResource("UI/Camp/RecommendFriendsList") as GameObject;

            // The base SetList runs first, and then rows for the given friends are appended to
            // panel.
            base.SetList(friends);

            for (_count = friends.Count, _index = 0; _index < _count; _index++)
            {
                var _playerinfo = friends[_index];
                var _newfriends = panel.AddPrefab(_prefab);
                _newfriends.AllowSignalEvents = false;

                for (int _childcount = _newfriends.Controls.Count, _childindex = 0; _childindex < _childcount; _childindex++)
                {
                    var _control = _newfriends.Controls[_childindex];
                    var _controlname = _control.name;

                    // Children are matched by name; controls with other names in the prefab keep
                    // their default content.
                    switch (_controlname)
                    {
                        case "Name":
                            dfLabel _playername = _control as dfLabel;
                            // With a guild, the line reads emblem sprite, blue "[guild]", then the
                            // tan name; without one, it shows only the tan name.
                            _playername.Text = string.IsNullOrEmpty(_playerinfo.guild_name) ?
                                Util.AppendString("[color #E5BD80]", _playerinfo.character_name, "[/color]") :
                                Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(_playerinfo.guild_emblem)),
                                "[color #658CFF][", _playerinfo.guild_name, "][/color] [color #E5BD80]", _playerinfo.character_name, "[/color]");
                            break;

                        case "Level":
                            dfLabel _playerlevel = _control as dfLabel;
                            // The level is derived from total experience through the player level
                            // table.
                            _playerlevel.Text = Util.AppendString(SystemDataMgr.Instance.PlayerMgr.FindByExp(_playerinfo.character_exp).Level, Util.LocalizedNameString("LEVEL"));
                            break;

                        case "Time":
                            dfLabel _time = _control as dfLabel;
                            // last_login_date is converted to local time before it is subtracted
                            // from the local _now, so both sides use the same clock.
                            _time.Text = string.Format(Util.LocalizedContentsString("TIMESAGOACCESS"), Util.ConvertTimesAgoString(_now - _playerinfo.last_login_date.ToLocalTime()));
                            break;

                        case "Online":
                            dfSprite _online = _control as dfSprite;
                            _online.SpriteName =(_playerinfo.isLogin == false) ? "Icon_Offline" : "Icon_Online";
                            break;

                        case "Info":
                            ButtonDataBinding _viewinfo = _control.GetComponent<ButtonDataBinding>();
                            _viewinfo.data = _playerinfo;
                            // Each button carries the player's FriendsData so the handler knows
                            // which row was clicked.
                            _viewinfo.click_binding = new Action<object>(this.ViewFriend<object>);
                            break;

                        case "Request":
                            ButtonDataBinding _Request = _control.GetComponent<ButtonDataBinding>();
                            _Request.data = _playerinfo;
                            _Request.click_binding = new Action<object>(this.RequestFriend<object>);
                            break;
                    }
                }
            }
            _prefab = null;
            panel.ScrollToTop();
        }

        private void RequestFriend<T>(T data)
        {
            // A mouse-up is fed to the panel before the request goes out.
            panel.OnMouseUp(new dfMouseEventArgs(panel));

            FriendsData _friends = data as FriendsData;
            WebController.Instance.RequestFriend(_friends.character_sn, _friends.character_name, new Action<object>(this.OnRequestFriend<object>));
        }

        private void OnRequestFriend<T>(T data)
        {
            Res_FriendRequest _res = data as Res_FriendRequest;
            // The list is rebuilt from request_data in the response.
            SetList(_res.request_data);
        }

        public override void Unselect()
        {
            base.Unselect();
            this.search.IsVisible = false;
            this.nickname.IsVisible = false;
            // Clearing the text means the next Select refills it with the placeholder.
            this.nickname.Text = string.Empty;
        }

        private void OnTextSubmittiedSearch(object control, string text)
        {
            // Both handlers detach themselves and each other, so a single submit or cancel is
            // handled only once per subscription.
            this.nickname.TextSubmitted -= new PropertyChangedEventHandler<string>(this.OnTextSubmittiedSearch);
            this.nickname.TextCancelled -= new PropertyChangedEventHandler<string>(this.OnTextCancelledSearch);
            if (string.IsNullOrEmpty(text))
            {
                this.search.Text = Util.LocalizedContentsString("RECOMMENDFRIENDS");
            }
        }

        private void OnTextCancelledSearch(object control, string text)
        {
            this.nickname.TextSubmitted -= new PropertyChangedEventHandler<string>(this.OnTextSubmittiedSearch);
            this.nickname.TextCancelled -= new PropertyChangedEventHandler<string>(this.OnTextCancelledSearch);
            // Cancelling puts the placeholder back into the textbox.
            this.nickname.Text = Util.LocalizedContentsString("RECOMMENDFRIENDS");
        }
        #endregion
    }
}
