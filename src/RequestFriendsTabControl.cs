/*
 * Lists incoming friend requests and lets the player accept or decline each one. Select only
 * fetches the list; the base selection runs in OnSetList once a non-null response arrives. SetList
 * then adds one row per requester, with Info, Accept and Decline buttons bound to that player's
 * data. Accept and Decline both post to WebController and hand the reply to OnAcceptFriend, which
 * rebuilds the rows, clears the friend alert when the returned list is empty, and advances the
 * camp tutorial.
 */
namespace Ire
{
    using System;
    using System.Collections.Generic;
    using BMNet;
    using UnityEngine;

    public class RequestFriendsTabControl : FriendsTabControl
    {
        #region [private]
        private FriendsSection section;
        #endregion

        #region [public]
        public RequestFriendsTabControl()
        {
        }
        #endregion

        #region [protected]
        public override void Wake()
        {
            // The FriendsSection lookup runs only while no section is cached, so normally only on
            // the first Wake.
            if (this.section == null)
            {
                this.section = UnityEngine.Object.FindObjectOfType<FriendsSection>();
            }
            base.Wake();
        }

        public override void Select()
        {
            // base.Select is deferred until the response arrives in OnSetList.
            WebController.Instance.GetRequestFriends(new Action<object>(this.OnSetList));
        }

        protected override void OnSetList(object data)
        {
            if (data == null)
            {
                // A null response returns before base.Select, so the tab is not marked selected.
                return;
            }
            base.Select();
            Res_FriendRequestList _res = data as Res_FriendRequestList;
            SetList(_res.request_data);
        }
        #endregion

        #region [public]
        public override void SetList(List<FriendsData> friends)
        {
            int _count;
            int _index;
            DateTime _now = System.DateTime.Now;
            GameObject _prefab = ResourcesMgr.LoadResource("UI/Camp/RequestFriendsList") as GameObject;

            base.SetList(friends);

            // Copied into a local so the tutorial overlay is attached to the first Accept button
            // only.
            var _tutorial = CampMgr.Instance.IsTutorial;

            for (_count = friends.Count, _index = 0; _index < _count; _index++)
            {
                var _playerinfo = friends[_index];
                // One prefab instance per requester; its children are filled by name below.
                var _newfriends = panel.AddPrefab(_prefab);
                _newfriends.AllowSignalEvents = false;

                for (int _childcount = _newfriends.Controls.Count, _childindex = 0; _childindex < _childcount; _childindex++)
                {
                    var _control = _newfriends.Controls[_childindex];
                    var _controlname = _control.name;

                    switch (_controlname)
                    {
                        case "Name":
                            dfLabel _playername = _control as dfLabel;
                            _playername.Text = string.IsNullOrEmpty(_playerinfo.guild_name) ?
                                Util.AppendString("[color #E5BD80]", _playerinfo.character_name, "[/color]") :
                                Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(_playerinfo.guild_emblem)),
                                "[color #658CFF][", _playerinfo.guild_name, "][/color] [color #E5BD80]", _playerinfo.character_name, "[/color]");
                            break;

                        case "Level":
                            dfLabel _playerlevel = _control as dfLabel;
                            _playerlevel.Text = Util.AppendString(SystemDataMgr.Instance.PlayerMgr.FindByExp(_playerinfo.character_exp).Level, Util.LocalizedNameString("LEVEL"));
                            break;

                        case "Time":
                            dfLabel _time = _control as dfLabel;
                            // Elapsed time since last login, with last_login_date converted to
                            // local time before it is subtracted from the shared _now.
                            _time.Text = string.Format(Util.LocalizedContentsString("TIMESAGOACCESS"), Util.ConvertTimesAgoString(_now - _playerinfo.last_login_date.ToLocalTime()));
                            break;

                        case "Online":
                            dfSprite _online = _control as dfSprite;
                            _online.SpriteName = (_playerinfo.isLogin == false) ? "Icon_Offline" : "Icon_Online";
                            break;

                        case "Info":
                            ButtonDataBinding _viewinfo = _control.GetComponent<ButtonDataBinding>();
                            _viewinfo.data = _playerinfo;
                            _viewinfo.click_binding = new Action<object>(this.ViewFriend<object>);
                            break;

                        case "Accept":
                            
                            // While the camp tutorial runs, the first row's Accept button gets the
                            // overlay and the flag is cleared, so later rows skip it.
                            if(_tutorial)
                            {
                                CampMgr.Instance.PlayTutorialOverlay(_control);
                                _tutorial = false;
                            }
                            
                            ButtonDataBinding _accept = _control.GetComponent<ButtonDataBinding>();
                            _accept.data = _playerinfo;
                            _accept.click_binding = new Action<object>(this.AcceptFriend<object>);
                            break;

                        case "Decline":
                            ButtonDataBinding _decline = _control.GetComponent<ButtonDataBinding>();
                            _decline.data = _playerinfo;
                            _decline.click_binding = new Action<object>(this.DeclineFriend<object>);
                            break;
                    }
                }
            }
            _prefab = null;
        }

        private void AcceptFriend<T>(T data)
        {
            // A mouse-up is fed to the panel before the request goes out.
            panel.OnMouseUp(new dfMouseEventArgs(panel));
            WebController.Instance.AcceptFriend(data as FriendsData, new Action<object>(this.OnAcceptFriend<object>));
        }

        private void DeclineFriend<T>(T data)
        {
            panel.OnMouseUp(new dfMouseEventArgs(panel));
            // Declines share OnAcceptFriend, so their reply is also read as Res_FriendAccept.
            WebController.Instance.DeclineFriend(data as FriendsData, new Action<object>(this.OnAcceptFriend<object>));
        }

        private void OnAcceptFriend<T>(T data)
        {
            Res_FriendAccept _res = data as Res_FriendAccept;
            
            // An empty remaining list turns off the camp's friend alert.
            if (_res.friends_data.Count == 0)
            {
                CampMgr.Instance.FriendAlram(false);
            }

            // Each accept or decline reply moves the tutorial overlay forward while the tutorial
            // is running.
            if(CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }

            // Rows are rebuilt from the friends_data list in the reply.
            SetList(_res.friends_data);
        }
        #endregion
    }
}
