/*
 * Displays one arena room slot from a Photon RoomInfo by reading the room's custom properties for
 * player name, head item, level, ping, wins and id into the matching PlayerInfo entry. The
 * property keys come from StateProperties, whose static state picks the key set for player one or
 * player two. SetRoomState sets that state first, so the keys it reads match the slot being
 * filled. The slot remembers the room name for JoinRoom, and its info button opens another
 * player's profile through a web request.
 */
using UnityEngine;
using BMNet;
using ExitGames.Client.Photon;

namespace Ire
{
    public class StateArenaRoom : MonoBehaviour
    {
        [Header("Controls")]
        public dfPanel panelRoom;
        public dfSprite spriteFull;
        public dfLabel labelPing;
        public dfSprite spriteReadyComplete;
        public dfButton buttonInfo;
        public ButtonDataBinding bindBtInfo;
        /// <summary>
        /// Indexed by the StateProperties.State value cast to int, so entry 0 belongs to Player_1
        /// and entry 1 to Player_2.
        /// </summary>
        public PlayerInfo[] players;

        /// <summary>
        /// 방 상태를 나타낸다.
        /// </summary>
        public static class StateProperties
        {
            // Property에 해당하는 키값
            private const string player_1_name = "un";
            /// <summary>
            /// Each player field has one key for the first player and one for the second; the
            /// getters below choose between them.
            /// </summary>
            private const string player_2_name = "on";
            private const string player_1_level = "ul";
            private const string player_2_level = "ol";
            private const string player_1_head = "uh";
            private const string player_2_head = "oh";
            private const string player_1_ping = "up";
            private const string player_2_ping = "op";
            private const string player_1_wins = "uw";
            private const string player_2_wins = "ow";
            private const string player_1_id = "ui";
            private const string player_2_id = "oi";
            public enum State
            {
                Player_1,
                Player_2,
                MAX
            }

            /// <summary>
            /// Because it is static, this is shared by every StateArenaRoom, and the key getters
            /// read whatever value was set last.
            /// </summary>
            public static State state;

            /// <summary>
            /// Player_1 and MAX both yield the first player's key, so only Player_2 switches to the
            /// second key set.
            /// </summary>
            public static string player_name
            {
                get
                {
                    switch (state)
                    {
                        case State.Player_1:
                            return player_1_name;
                        case State.Player_2:
                            return player_2_name;
                        default:
                            return player_1_name;
                    }
                }
            }

            public static string player_level
            {
                get
                {
                    switch (state)
                    {
                        case State.Player_1:
                            return player_1_level;
                        case State.Player_2:
                            return player_2_level;
                        default:
                            return player_1_level;
                    }
                }
            }

            public static string player_head
            {
                get
                {
                    switch (state)
                    {
                        case State.Player_1:
                            return player_1_head;
                        case State.Player_2:
                            return player_2_head;
                        default:
                            return player_1_head;
                    }
                }
            }

            public static string player_ping
            {
                get
                {
                    switch (state)
                    {
                        case State.Player_1:
                            return player_1_ping;
                        case State.Player_2:
                            return player_2_ping;
                        default:
                            return player_1_ping;
                    }
                }
            }

            public static string player_wins
            {
                get
                {
                    switch (state)
                    {
                        case State.Player_1:
                            return player_1_wins;
                        case State.Player_2:
                            return player_2_wins;
                        default:
                            return player_1_wins;
                    }
                }
            }

            public static string player_id
            {
                get
                {
                    switch (state)
                    {
                        case State.Player_1:
                            return player_1_id;
                        case State.Player_2:
                            return player_2_id;
                        default:
                            return player_1_id;
                    }
                }
            }
        }

        /// <summary>
        /// Serializable so the labels and sprite for each slot can be assigned in the inspector.
        /// </summary>
        [System.Serializable]
        public struct PlayerInfo
        {
            public dfSprite spriteProfile;
            public dfLabel labelName;
            public dfLabel labelLevel;
            public dfLabel labelWins;
        }

        /// <summary>
        /// Set by SetRoomState and used by JoinRoom to choose the room to join.
        /// </summary>
        private string roomName;
        private bool isChecking;
        public bool IsChecking
        {
            get { return isChecking; }
            set { isChecking = value; }
        }

        /// <summary>
        /// Example: for Player_2, the lookup uses the keys on, oh, ol, op, ow and oi and writes
        /// into players[1].
        /// </summary>
        public void SetRoomState(RoomInfo roomInfo, StateProperties.State propState = StateProperties.State.Player_1, bool bMulti = false)
        {
            StateProperties.state = propState;

            // The key state is switched before this early return, so later getter calls use the
            // new player even when nothing is shown.
            if (null == roomInfo.CustomProperties) return;

            // 풀룸 이미지 제거
            if (null != spriteFull)
            {
                // A full-room marker from an earlier SetFullRoom call is cleared here, and
                // SetFullRoom can show it again.
                spriteFull.IsVisible = false;
            }

            isChecking = false;
            roomName = roomInfo.Name;
            // A slot with a name is shown. Without one, the slot is hidden and cleared unless
            // bMulti is set, and no other property is read.
            if (null != roomInfo.CustomProperties[StateProperties.player_name])
            {
                Show();
            }
            else
            {
                if (!bMulti)
                {
                    Hide();
                }
                return;
            }

            if (roomInfo.CustomProperties.ContainsKey(StateProperties.player_name) && null != roomInfo.CustomProperties[StateProperties.player_name])
            {
                players[(int)propState].labelName.Text = roomInfo.CustomProperties[StateProperties.player_name].ToString();
            }
            if (roomInfo.CustomProperties.ContainsKey(StateProperties.player_head) && null != roomInfo.CustomProperties[StateProperties.player_head])
            {
                // The head property is parsed to an item id, and that item's icon becomes the
                // profile sprite.
                players[(int)propState].spriteProfile.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(GlobalParser.ParseInt(roomInfo.CustomProperties[StateProperties.player_head]), false).IconName;
            }
            if (roomInfo.CustomProperties.ContainsKey(StateProperties.player_level) && null != roomInfo.CustomProperties[StateProperties.player_level])
            {
                players[(int)propState].labelLevel.Text = string.Format(Util.LocalizedContentsString("LEVEL"), roomInfo.CustomProperties[StateProperties.player_level].ToString());
            }
            if (roomInfo.CustomProperties.ContainsKey(StateProperties.player_ping) && null != roomInfo.CustomProperties[StateProperties.player_ping])
            {
                // The ping label is shared rather than per player, so the slot filled last sets
                // it.
                labelPing.Text = string.Format("Ping : {0}ms", roomInfo.CustomProperties[StateProperties.player_ping].ToString());
            }
            if (roomInfo.CustomProperties.ContainsKey(StateProperties.player_wins) && null != roomInfo.CustomProperties[StateProperties.player_wins])
            {
                int wins = 0;
                try
                {
                    // If the conversion throws an exception caught here, wins stays at 0, which
                    // hides the wins label below.
                    wins = System.Convert.ToInt32(roomInfo.CustomProperties[StateProperties.player_wins]);                    
                }
                catch (UnityException) 
                { 

                }

                // Example: a wins value of 3 shows the label with the localized WINNINGCOUNT
                // format filled with "3"; 0 or less hides it.
                if (0 < wins)
                {
                    if (!players[(int)propState].labelWins.IsVisible)
                    {
                        players[(int)propState].labelWins.IsVisible = true;
                    }

                    players[(int)propState].labelWins.Text = string.Format(Util.LocalizedNameString("WINNINGCOUNT"), wins.ToString());
                }
                else
                {
                    if (players[(int)propState].labelWins.IsVisible)
                    {
                        players[(int)propState].labelWins.IsVisible = false;
                    }
                }
            }
            if(roomInfo.CustomProperties.ContainsKey(StateProperties.player_id) && null != roomInfo.CustomProperties[StateProperties.player_id])
            {
                // The unboxing cast requires the stored id to be a boxed long. When it matches the
                // own character_sn, the info button is hidden so players cannot open their own
                // profile.
                if((long)roomInfo.CustomProperties[StateProperties.player_id] == WebController.Instance.character_sn)
                {
                    buttonInfo.IsVisible = false;
                }
                else
                {
                    buttonInfo.IsVisible = true;
                    bindBtInfo.data = roomInfo.CustomProperties[StateProperties.player_id];
                    // Assignment replaces any earlier click handler, so refilling the slot never
                    // stacks callbacks. The stored id becomes the argument passed to
                    // OpenInfoPlayer.
                    bindBtInfo.click_binding = OpenInfoPlayer;
                }
            }
        }

        /// <summary>
        /// Converts the bound id to a long and requests that character's data; OnViewPlayer then
        /// opens the user information view with the response.
        /// </summary>
        public void OpenInfoPlayer<T>(T data)
        {
            long id = System.Convert.ToInt64(data);
            WebController.Instance.GetFriendsInfo(id, OnViewPlayer);
        }

        void OnViewPlayer<T>(T data)
        {
            Res_GetOtherCharacterData res = data as Res_GetOtherCharacterData;
            UserInformation.Instance.Init(res.character_data, null);
        }

        /// <summary>
        /// Clears the text and sprite on every player entry, not only the slot filled last.
        /// </summary>
        public void Hide()
        {
            panelRoom.IsVisible = false;
            for (int i = 0; i < players.Length; ++i)
            {
                players[i].labelLevel.Text = string.Empty;
                players[i].labelName.Text = string.Empty;
				players[i].labelWins.Text = string.Empty;
                players[i].spriteProfile.SpriteName = string.Empty;
            }
        }

        /// <summary>
        /// Hides the ready-complete marker each time the panel is shown.
        /// </summary>
        public void Show()
        {
            panelRoom.IsVisible = true;

            if (null != spriteReadyComplete)
            {
                spriteReadyComplete.IsVisible = false;
            }
        }

        public void JoinRoom()
        {
            // Clicks are ignored while IsChecking is true; SetRoomState resets it to false.
            if (isChecking) return;

            // The lobby is told which slot was selected before the network join uses the stored
            // room name.
            SingletonMonoBehaviour<ArenaLobbyMgr>.Instance.SelectJoinRoom(this);
            ArenaNetworkMgr.Instance.JoinRoom(roomName);
        }

        public void SetFullRoom()
        {
            if(null != spriteFull)
            {
                spriteFull.IsVisible = true;
            }
        }
    }
}
