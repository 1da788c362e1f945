/*
 * Maps the arena networking calls of ArenaNetworkMgr onto Photon's static PhotonNetwork API:
 * connecting, lobbies, matchmaking, and room and player custom properties. The room's custom
 * properties are the shared match state, in one of two layouts. In the first, team slots such as
 * bluePlayer1 hold a serialized ArenaPlayerInfo byte array, or int 0 when the slot is empty. In
 * the second, keyUserName, keyOtherName and the related keys describe two seats. PlayEnd and
 * CheckPlayerStatusInRoom pick the layout by whether keyUserName exists. CreateRoomType sets
 * myPlayerKey and myInfo, which later calls read, and most writes go through SetRoomProperties,
 * which does nothing outside a room.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Ire
{
    public class ArenaNetworkPhoton : ArenaNetworkMgr
    {
        /// <summary>
        /// Coroutine that measures the ping to each region and stores it in PlayerPrefs. It polls
        /// once per second for the region list. delayCount climbs from 0 to 6 over six one-second
        /// waits, so the coroutine gives up after about six seconds without the list, and in that
        /// case it writes no ping values.
        /// </summary>
        public override IEnumerator ConnectToNameServerGetPing()
        {
            PhotonNetwork.networkingPeer.SetApp("YOUR_PHOTON_APP_ID", "1");
            PhotonNetwork.networkingPeer.ConnectToNameServer();

            int delayCount = 0;
            while(PhotonNetwork.networkingPeer.AvailableRegions == null)
            {
                if(delayCount > 5)
                {
                    yield return null;
                    yield break;
                }
                else
                {
                    delayCount++;
                    yield return new WaitForSeconds(1.0f);
                }
            }

            // All regions are pinged in parallel as coroutines on PhotonHandler.SP. The fixed
            // one-second wait that follows is all the time they get, so each stored value is
            // whatever region.Ping holds when the wait ends.
            PhotonPingManager pingManager = new PhotonPingManager();
            foreach(Region region in PhotonNetwork.networkingPeer.AvailableRegions)
            {                
                PhotonHandler.SP.StartCoroutine(pingManager.PingSocket(region));
            }
            yield return new WaitForSeconds(1.0f);

            foreach(Region region in PhotonNetwork.networkingPeer.AvailableRegions)
            {
                // Produces one key per region, for example ArenaPing_eu for a region whose code
                // prints as eu, so a stored ping can be found later by region code.
                string _key = string.Format("ArenaPing_{0}", region.Code);
                PlayerPrefs.SetInt(_key, region.Ping);
            }

            // This name-server connection exists only to measure pings, so it is closed once the
            // values are stored.
            PhotonNetwork.Disconnect();
            pingManager = null;

            yield return null;
        }

        /// <summary>
        /// Sets the send rates and connects only when not already connected. There are three paths:
        /// when WebController.Instance exists and arenaServerUrl contains "http", it connects to
        /// that master address; when it exists but the string lacks "http", the string is treated
        /// as a region name; when WebController.Instance is null, Photon's own settings are used.
        /// </summary>
        public override void Connect(string version)
        {
            // With automatic lobby joining off, callers must call JoinLobby themselves once
            // connected.
            PhotonNetwork.autoJoinLobby = false;
            // send position frame count;
            PhotonNetwork.sendRate = 10;
            // Both the general send rate and the serialize rate are 10 per second, so observed
            // objects are sent at the same rate as other traffic.
            PhotonNetwork.sendRateOnSerialize = 10;
            if (PhotonNetwork.connected == false)
            {
                if(WebController.Instance != null)
                {
                    //서버 주소
                    if(arenaServerUrl.Contains("http"))
                    {
                        // The URL string itself is the master address, and port 50055 is fixed.
                        PhotonNetwork.ConnectToMaster(arenaServerUrl, 50055,"Ire", version);
                    }
                    //서버 리젼
                    else
                    {
                        // Enum.Parse expects the name of a CloudRegionCode member, for example eu.
                        // It also accepts a numeric string, which the IsDefined check below
                        // rejects when the number matches no member.
                        CloudRegionCode _regionCode = (CloudRegionCode)Enum.Parse(typeof(CloudRegionCode), arenaServerUrl);
                        if (Enum.IsDefined(typeof(CloudRegionCode), _regionCode))
                        {
                            // The app version here is the caller's version, whereas the ping
                            // coroutine passes "1".
                            PhotonNetwork.networkingPeer.SetApp("YOUR_PHOTON_APP_ID", version);
                            PhotonNetwork.ConnectToRegion(_regionCode, version);
                        }
                    }
                }
                else
                {
                    PhotonNetwork.ConnectUsingSettings(version);
                }
            }
        }

        /// <summary>
        /// Disconnects only when connected, so calling it twice is harmless.
        /// </summary>
        public override void Disconnect()
        {
            if (PhotonNetwork.connected == true)
            {
                PhotonNetwork.Disconnect();
            }
        }

        public override bool InLobby()
        {
            return PhotonNetwork.insideLobby;
        }

        public override bool IsConnect()
        {
            return PhotonNetwork.connected;
        }

        /// <summary>
        /// Returns true only in the ConnectedToNameServer state. It returns false when there is no
        /// peer and in every other state, including the state reached after moving on to a master
        /// server.
        /// </summary>
        public override bool IsConnectedToNameServer()
        {
            if (PhotonNetwork.networkingPeer == null)
            {
                return false;
            }

            if (PhotonNetwork.networkingPeer.State == ClientState.ConnectedToNameServer)
            {
                return true;
            }

            return false;
        }

        public override bool InRoom()
        {
            return PhotonNetwork.inRoom;
        }

        /// <summary>
        /// An argument that is not a TypedLobby becomes null before it reaches Photon.
        /// </summary>
        public override void JoinLobby(object param)
        {
            TypedLobby _lobby = param as TypedLobby;

            PhotonNetwork.JoinLobby(_lobby);
        }

        public override void JoinRandomRoom()
        {
            PhotonNetwork.JoinRandomRoom();
        }
        
        /// <summary>
        /// The string is passed as the SQL lobby filter. The other arguments apply no property
        /// match and no max-player filter (0), and use FillRoom matchmaking, so the filter can only
        /// test properties listed in CustomRoomPropertiesForLobby, here "C0" and roomType.
        /// </summary>
        public override void JoinRandomRoom(object param)
        {
            string _filter = param as string;

            PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, null, _filter, null);
        }

        public override void JoinRoom(string name)
        {
            PhotonNetwork.JoinRoom(name);
        }

        /// <summary>
        /// Requires exactly three arguments and ignores every other count. Element 0 is not read,
        /// and the null name lets the server assign the room name.
        /// </summary>
        public override void CreateRoom(params object[] _params)
        {
            if (_params.Length == 3)
            {
                RoomOptions _options = _params[1] as RoomOptions;
                TypedLobby _typedLobby = _params[2] as TypedLobby;

                PhotonNetwork.CreateRoom(null, _options, _typedLobby);
            }
        }

        /// <summary>
        /// Requires five arguments in this order: RoomType, byte player count, ArenaPlayerInfo,
        /// TypedLobby, bool visibility. The unboxing casts need the exact boxed types, so an int
        /// passed as the player count throws instead of converting.
        /// </summary>
        public override void CreateRoomType(params object[] _params)
        {
            if (_params.Length == 5)
            {
                RoomType _roomType = (RoomType)_params[0];
                byte _playerCount = (byte)_params[1];
                ArenaPlayerInfo _playerInfo = _params[2] as ArenaPlayerInfo;
                TypedLobby _typeLobby = _params[3] as TypedLobby;
                bool _isVisible = (bool)_params[4];

                // The creator's serialized info goes into bluePlayer1. The other five slots get
                // int 0, the empty marker that FindEmptyPlayers, GetPlayerInfo and
                // MoveRoomProperty rely on.
                byte[] _infoData = Util.ObjectToByteArray(_playerInfo);

                Hashtable customRoomProperties = new Hashtable();
                customRoomProperties.Add(roomType, (int)_roomType);
                customRoomProperties.Add("C0", Player.Instance.Level);
                customRoomProperties.Add(bluePlayer1, _infoData);
                customRoomProperties.Add(bluePlayer2, 0);
                customRoomProperties.Add(bluePlayer3, 0);
                customRoomProperties.Add(redPlayer1, 0);
                customRoomProperties.Add(redPlayer2, 0);
                customRoomProperties.Add(redPlayer3, 0);

                // Only "C0" and roomType are exposed to the lobby, so only these two can be seen
                // in room listings or used by the SQL filter in JoinRandomRoom.
                RoomOptions _options = new RoomOptions()
                {
                    MaxPlayers = _playerCount,
                    IsVisible = _isVisible,
                    IsOpen = true,                    
                    CustomRoomProperties = customRoomProperties,
                    CustomRoomPropertiesForLobby = new String[] { "C0", roomType }
                };                

                // These fields record the local slot and info, and GetTeamType, GetMyPlayerInfo,
                // PlayEnd and CheckPlayerStatusInRoom read them later.
                myPlayerKey = bluePlayer1;  // 이게 처음 들어오는 것이니..
                fromPlayerKey = string.Empty;
                fromTeam = _playerInfo.teamType;
                myInfo = _playerInfo;

                PhotonNetwork.CreateRoom(null, _options, _typeLobby);
            }
        }

        /// <summary>
        /// With one Hashtable, the properties are set outright. With two, the second holds expected
        /// values, and the server applies the change only if the current values still match them.
        /// Any other count is ignored, as is a call made outside a room.
        /// </summary>
        public override void SetRoomProperties(params object[] _params)
        {
            if (PhotonNetwork.room == null ||
                PhotonNetwork.room.CustomProperties == null)
            {
                return;
            }
            
            if (_params.Length == 1)
            {
                Hashtable roomProperties = _params[0] as Hashtable;

                PhotonNetwork.room.SetCustomProperties(roomProperties);
            }
            else if (_params.Length == 2)
            {
                Hashtable toRoomProperties = _params[0] as Hashtable;
                Hashtable fromRoomProperties = _params[1] as Hashtable;

                PhotonNetwork.room.SetCustomProperties(toRoomProperties, fromRoomProperties);
            }
        }

        /// <summary>
        /// Does nothing when there is no local player or it has no property table.
        /// </summary>
        public override void SetPlayerProperties(object param)
        {
            if (PhotonNetwork.player == null ||
                PhotonNetwork.player.CustomProperties == null)
            {
                return;
            }

            Hashtable playerProperties = param as Hashtable;

            PhotonNetwork.player.SetCustomProperties(playerProperties);
        }

        /// <summary>
        /// Returns null outside a room, so callers must check the result before reading from it.
        /// </summary>
        public override Dictionary<object, object> GetRoomProperties()
        {
            if (PhotonNetwork.room == null ||
                PhotonNetwork.room.CustomProperties == null)
            {
                return null;
            }

            return PhotonNetwork.room.CustomProperties;
        }

        /// <summary>
        /// The key is not deleted: its value is overwritten with 0, the same marker used for an
        /// empty team slot.
        /// </summary>
        public override void RemoveRoomProperty(object key)
        {
            if(PhotonNetwork.room != null &&
                PhotonNetwork.room.CustomProperties != null &&
                PhotonNetwork.room.CustomProperties.ContainsKey(key) == true)
            {
                Hashtable _newKey = new Hashtable();
                _newKey.Add(key, 0);

                SetRoomProperties(_newKey);
                _newKey.Clear();
                _newKey = null;
            }
        }

        /// <summary>
        /// Moves value from fromKey to toKey in a single compare-and-set. The update applies only
        /// while toKey still holds 0. For example, moving a player from bluePlayer2 to redPlayer1
        /// succeeds only if redPlayer1 is empty, and then bluePlayer2 becomes 0; if two clients
        /// race for the same slot, at most one of them wins.
        /// </summary>
        public override void MoveRoomProperty(object fromKey, object toKey, object value)
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.CustomProperties != null)
            {
                Hashtable toRoomProperties = new Hashtable();
                toRoomProperties.Add(fromKey, 0);
                toRoomProperties.Add(toKey, value);
                Hashtable fromRoomProperties = new Hashtable();
                fromRoomProperties.Add(toKey, 0);

                SetRoomProperties(toRoomProperties, fromRoomProperties);

                toRoomProperties.Clear();
                toRoomProperties = null;
                fromRoomProperties.Clear();
                fromRoomProperties = null;
            }
        }

        /// <summary>
        /// Sets a single room property without any expected-value check.
        /// </summary>
        public override void ChangeRoomProperty(object key, object value)
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.CustomProperties != null)
            {
                Hashtable _newKey = new Hashtable();
                _newKey.Add(key, value);

                SetRoomProperties(_newKey);
                _newKey.Clear();
                _newKey = null;
            }
        }

        /// <summary>
        /// Player properties are cleared with null, whereas RemoveRoomProperty writes 0.
        /// </summary>
        public override void RemovePlayerProperty(object key)
        {
            if(PhotonNetwork.player != null &&
                PhotonNetwork.player.CustomProperties != null &&
                PhotonNetwork.player.CustomProperties.ContainsKey(key) == true)
            {
                Hashtable _newKey = new Hashtable();
                _newKey.Add(key, null);

                SetPlayerProperties(_newKey);
                _newKey.Clear();
                _newKey = null;
            }
        }

        /// <summary>
        /// Photon's room array is returned as object[] through array covariance, so callers must
        /// cast each element back.
        /// </summary>
        public override object[] GetRoomList()
        {
            return PhotonNetwork.GetRoomList();
        }

        public override object[] GetPlayerList()
        {
            return PhotonNetwork.playerList;
        }

        public override void LeaveRoom()
        {
            PhotonNetwork.LeaveRoom();
        }

        public override void LeaveLobby()
        {
            PhotonNetwork.LeaveLobby();
        }

        /// <summary>
        /// Has no effect outside a room.
        /// </summary>
        public override void SetVisableRoom(bool flag)
        {
            if (PhotonNetwork.room != null)
            {
                PhotonNetwork.room.IsVisible = flag;
            }
        }

        public override bool IsVisableRoom()
        {
            return (PhotonNetwork.room != null && PhotonNetwork.room.IsVisible == true);
        }

        /// <summary>
        /// Ignores any argument that is not a PhotonPlayer.
        /// </summary>
        public override void DestroyPlayerObjects(object targetPlayer)
        {
            PhotonPlayer _player = targetPlayer as PhotonPlayer;
            if(_player != null)
            {
                PhotonNetwork.DestroyPlayerObjects(_player);
            }
        }

        public override void DestroyPlayerObjects(int targetPlayerId)
        {
            PhotonNetwork.DestroyPlayerObjects(targetPlayerId);
        }

        public override bool IsMasterClient()
        {
            return PhotonNetwork.isMasterClient;
        }

        public override string GetMasterName()
        {
            return PhotonNetwork.masterClient.NickName;
        }

        public override string GetRoomName()
        {
            if(PhotonNetwork.room == null)
            {
                return null;
            }

            return PhotonNetwork.room.Name;
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no local player.
        /// </summary>
        public override string GetPlayerName()
        {
            string _name = string.Empty;

            if(PhotonNetwork.player != null)
            {
                _name = PhotonNetwork.player.NickName;
            }

            return _name;
        }

        /// <summary>
        /// Returns 0 when there is no local player.
        /// </summary>
        public override int GetPlayerID()
        {
            int _id = 0;

            if(PhotonNetwork.player != null)
            {
                _id = PhotonNetwork.player.ID;
            }

            return _id;
        }

        /// <summary>
        /// Returns 0 outside a room, and the same holds for the maximum count below.
        /// </summary>
        public override int GetRoomPlayerCount()
        {
            if (PhotonNetwork.room != null)
            {
                return PhotonNetwork.room.PlayerCount;
            }

            return 0;
        }

        public override int GetRoomPlayerMaxCount()
        {
            if (PhotonNetwork.room != null)
            {
                return PhotonNetwork.room.MaxPlayers;
            }

            return 0;
        }

        public override int AllocateViewID()
        {
            return PhotonNetwork.AllocateViewID();
        }
        
        public override void SetAutoJoinLobby(bool flag)
        {
            PhotonNetwork.autoJoinLobby = flag;
        }

        /// <summary>
        /// Writes only when the state would change, which avoids sending a redundant room update.
        /// </summary>
        public override void SetRoomOpened(bool flag)
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.IsOpen != flag)
            {
                PhotonNetwork.room.IsOpen = flag;
            }
        }

        /// <summary>
        /// Returns 1 only when the keyOtherName property equals playerName, and 0 otherwise. It
        /// reads PhotonNetwork.room without a null check, so it is meant to be called inside a
        /// room.
        /// </summary>
        public override int GetRoomPlayreNumber(string playerName)
        {
            int _number = 0;

            if (PhotonNetwork.room.CustomProperties.ContainsKey(keyOtherName) == true)
            {
                string _name = PhotonNetwork.room.CustomProperties[keyOtherName] as string;
                if (_name == playerName)
                {
                    _number = 1;
                }
            }

            return _number;
        }

        /// <summary>
        /// Only the master client acts. With no slot key, which is the two-seat layout, it resets
        /// "ur" and "or" to 0, and it then closes the room so that nobody joins mid-match.
        /// </summary>
        public override void PlayStart()
        {
            if(PhotonNetwork.isMasterClient == true)
            {
                //empty시 넣을 정보.
                if (string.IsNullOrEmpty(myPlayerKey) == true)
                {
                    Hashtable _newKey = new Hashtable();
                    _newKey.Add("ur", 0);
                    _newKey.Add("or", 0);

                    SetRoomProperties(_newKey);
                }

                if (PhotonNetwork.connected == true && PhotonNetwork.inRoom == true &&
                    PhotonNetwork.room != null && PhotonNetwork.room.IsOpen == true)
                {
                    PhotonNetwork.room.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Records the outcome of a round in the room properties, using whichever layout the room
        /// has. For the two seats, it adds winPoint to the winner's running total, resets the
        /// loser's total and clears the opponent seat when the room is no longer full. For slots,
        /// it updates the local slot's wins and ready flag.
        /// </summary>
        public override void PlayEnd(int winPoint)
        {
            if (PhotonNetwork.connected == true && PhotonNetwork.inRoom == true &&
                    PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties != null)
            {                
                object _userName;
                // A keyUserName entry means the two-seat layout, and the local player's name
                // decides which seat is theirs.
                if (PhotonNetwork.room.CustomProperties.TryGetValue(keyUserName, out _userName) == true)
                {
                    string _name = _userName as string;
                    if (_name != null)
                    {
                        if (_name == Player.Instance.Name)
                        {
                            Hashtable _newKey = new Hashtable();

                            // A nonzero winPoint adds to the stored total: a stored 4 plus 1 gives
                            // 5, which is announced, and the other seat's total is reset. A
                            // winPoint of 0 writes keyUserWins as 0, ending the local streak.
                            if (winPoint != 0)
                            {
                                // The unboxing cast requires keyUserWins to hold an int.
                                winPoint = (int)PhotonNetwork.room.CustomProperties[keyUserWins] + winPoint;
                                SendMessageWinPoint(winPoint);
                                _newKey.Add(keyOtherWins, 0);
                            }

                            _newKey.Add(keyUserWins, winPoint);
                            _newKey.Add("ur", 0);

                            // A room that is not full means the opponent has left, so the other
                            // seat's details are cleared for the next challenger.
                            if (PhotonNetwork.room.PlayerCount != PhotonNetwork.room.MaxPlayers)
                            {
                                _newKey.Add(keyOtherName, null);
                                _newKey.Add(keyOtherLevel, null);
                                _newKey.Add(keyOtherHead, null);
                                _newKey.Add(keyOtherPing, null);

                                // Hashtable.Add throws on a duplicate key, and keyOtherWins may
                                // already have been added in the winning branch above.
                                if (_newKey.ContainsKey(keyOtherWins) == false)
                                {
                                    _newKey.Add(keyOtherWins, 0);
                                }
                                _newKey.Add("oi", 0);
                            }

                            SetRoomProperties(_newKey);
                        }
                        else
                        {
                            // The local player holds the other seat, and its total comes from
                            // keyOtherWins.
                            Hashtable _newKey = new Hashtable();
                            if (winPoint != 0)
                            {
                                winPoint = (int)PhotonNetwork.room.CustomProperties[keyOtherWins] + winPoint;
                                SendMessageWinPoint(winPoint);
                            }

                            // If the user-seat player has left, the local player takes over the
                            // user seat with their own name, level, head item, ping and running
                            // total, and the other seat is emptied.
                            if (PhotonNetwork.room.PlayerCount != PhotonNetwork.room.MaxPlayers)
                            {
                                _newKey.Add(keyUserName, Player.Instance.Name);
                                _newKey.Add(keyUserLevel, Player.Instance.Level);
                                _newKey.Add(keyUserHead, Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Head).item_index);
                                _newKey.Add(keyUserPing, GetPing());
                                _newKey.Add(keyUserWins, winPoint);
                                _newKey.Add("ui", WebController.Instance.character_sn);
                                _newKey.Add(keyOtherName, null);
                                _newKey.Add(keyOtherLevel, null);
                                _newKey.Add(keyOtherHead, null);
                                _newKey.Add(keyOtherPing, null);
                                _newKey.Add(keyOtherWins, 0);
                                _newKey.Add("oi", 0);
                            }
                            else
                            {
                                // In a full room only the totals change: the other seat gets the
                                // new total, which is 0 after a loss, and a win resets the user
                                // seat's total to 0.
                                _newKey.Add(keyOtherWins, winPoint);
                                if (winPoint != 0)
                                {
                                    _newKey.Add(keyUserWins, 0);
                                }
                            }

                            _newKey.Add("or", 0);

                            SetRoomProperties(_newKey);
                        }
                    }                    
                }
                else
                {
                    // Slot layout: reads the local slot named by myPlayerKey and decodes it. Wins
                    // are added only when winPoint is positive, so 0 or a negative value leaves
                    // the count unchanged.
                    object _myPlayerObj;
                    if(PhotonNetwork.room.CustomProperties.TryGetValue(myPlayerKey, out _myPlayerObj) == true)
                    {
                        ArenaPlayerInfo _myPlayerInfo = Util.ByteArrayToObject((byte[])_myPlayerObj) as ArenaPlayerInfo;
                        if (_myPlayerInfo != null)
                        {
                            Hashtable _newKey = new Hashtable();
                            if (winPoint > 0)
                            {
                                _myPlayerInfo.wins += winPoint;

                                SendMessageWinPoint(_myPlayerInfo.wins);
                            }

                            // After a round, the master's slot is marked ready and every other
                            // slot is marked not ready.
                            if (IsMasterClient() == true)
                            {
                                _myPlayerInfo.bReady = true;
                            }
                            else
                            {
                                _myPlayerInfo.bReady = false;
                            }

                            byte[] _infoData = Util.ObjectToByteArray(_myPlayerInfo);

                            // The updated info is serialized back into the same slot, and "mi" is
                            // written as null in the same update.
                            _newKey.Add(myPlayerKey, _infoData);
                            _newKey.Add("mi", null);

                            SetRoomProperties(_newKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only in a room whose player count differs from matchPlayerCount, meaning someone is
        /// missing. It reopens the room so that a replacement can join, then clears the departed
        /// player's data in whichever layout the room uses.
        /// </summary>
        public override void CheckPlayerStatusInRoom()
        {
            if (PhotonNetwork.connected == true && PhotonNetwork.inRoom == true &&
                PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount != matchPlayerCount &&
                PhotonNetwork.room.CustomProperties != null)
            {
                if(PhotonNetwork.room.IsOpen == false)
                {
                    PhotonNetwork.room.IsOpen = true;
                }

                object _userName;
                if (PhotonNetwork.room.CustomProperties.TryGetValue(keyUserName, out _userName) == true)
                {
                    string _userNameString = _userName as string;
                    if (_userNameString != null)
                    {
                        // The local player holds the user seat, so only the other seat is reset.
                        if (_userNameString == Player.Instance.Name)
                        {
                            // reset other.
                            Hashtable _newKey = new Hashtable();
                            _newKey.Add(keyOtherName, null);
                            _newKey.Add(keyOtherLevel, null);
                            _newKey.Add(keyOtherHead, null);
                            _newKey.Add(keyOtherPing, null);
                            _newKey.Add(keyOtherWins, 0);
                            _newKey.Add("or", 0);
                            _newKey.Add("oi", 0);
                            SetRoomProperties(_newKey);
                        }
                        else
                        {
                            // reset user and other.
                            Hashtable _newKey = new Hashtable();
                            // The local player held the other seat and the user-seat player is
                            // gone, so the local player moves into the user seat. Its win count is
                            // copied from keyOtherWins before that key is reset to 0 in the same
                            // update.
                            _newKey.Add(keyUserName, Player.Instance.Name);
                            _newKey.Add(keyUserLevel, Player.Instance.Level);
                            _newKey.Add(keyUserHead, Player.Instance.InvenMgr.GetEquippedItem(EquipSlot.Head).item_index);
                            _newKey.Add(keyUserPing, GetPing());
                            _newKey.Add(keyUserWins, PhotonNetwork.room.CustomProperties[keyOtherWins]);
                            _newKey.Add("ur", 0);
                            _newKey.Add("ui", WebController.Instance.character_sn);
                            _newKey.Add(keyOtherName, null);
                            _newKey.Add(keyOtherLevel, null);
                            _newKey.Add(keyOtherHead, null);
                            _newKey.Add(keyOtherPing, null);
                            _newKey.Add(keyOtherWins, 0);
                            _newKey.Add("or", 0);
                            _newKey.Add("oi", 0);
                            SetRoomProperties(_newKey);
                        }
                    }
                }
                else
                {
                    // Slot layout: first gathers every blue and red slot whose stored player is no
                    // longer in the room, setting each to 0.
                    Hashtable _newProperties = new Hashtable();
                    FindEmptyPlayers(_newProperties, bluePlayers);
                    FindEmptyPlayers(_newProperties, redPlayers);
                    
                    object _myPlayerObj;
                    // The master also marks its own slot ready if it is not already and
                    // republishes its level under "C0".
                    if (IsMasterClient() == true &&
                        PhotonNetwork.room.CustomProperties.TryGetValue(myPlayerKey, out _myPlayerObj) == true)
                    {
                        ArenaPlayerInfo _myPlayerInfo = Util.ByteArrayToObject((byte[])_myPlayerObj) as ArenaPlayerInfo;
                        if (_myPlayerInfo != null)
                        {
                            if (_myPlayerInfo.bReady == false)
                            {
                                _myPlayerInfo.bReady = true;

                                byte[] _infoData = Util.ObjectToByteArray(_myPlayerInfo);

                                _newProperties.Add(myPlayerKey, _infoData);
                                _newProperties.Add("C0", Player.Instance.Level);
                            }
                        }
                    }
                    
                    // Sends an update only when something changed, so a room with nothing to clear
                    // causes no network traffic.
                    if (_newProperties.Count > 0)
                    {
                        SetRoomProperties(_newProperties);
                    }
                    _newProperties.Clear();
                    _newProperties = null;
                }
            }
        }

        /// <summary>
        /// For each key in players, finds an occupied slot (a value that is not int) and decodes
        /// it. If no connected player's NickName equals the stored name, it adds key → 0 to ht. For
        /// example, if redPlayer2 stores a player named A and nobody named A is in playerList, ht
        /// gets redPlayer2 = 0. The flag is set when a match is found.
        /// </summary>
        private void FindEmptyPlayers(Hashtable ht, string[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                object _object;
                if (PhotonNetwork.room.CustomProperties.TryGetValue(players[i], out _object) == true)
                {
                    if (_object.GetType() != typeof(int))
                    {
                        ArenaPlayerInfo _emptyInfo = Util.ByteArrayToObject((byte[])_object) as ArenaPlayerInfo;
                        if (_emptyInfo != null)
                        {
                            bool _bEmpty = false;
                            for (int j = 0; j < PhotonNetwork.playerList.Length; j++)
                            {
                                if (PhotonNetwork.playerList[j].NickName == _emptyInfo.name)
                                {
                                    _bEmpty = true;
                                    break;
                                }
                            }

                            if (_bEmpty == false)
                            {
                                ht.Add(players[i], 0);
                            }
                        }
                    }
                }
            }
        }

        public override int GetPing()
        {
            return PhotonNetwork.GetPing();
        }

        public override string GetServerAddress()
        {
            return PhotonNetwork.ServerAddress.ToString();
        }

        public override string GetServer()
        {
            return PhotonNetwork.Server.ToString();
        }

        /// <summary>
        /// Ignores any argument that is not a PhotonPlayer.
        /// </summary>
        public override void CloseConnection(object kickPlayer)
        {
            PhotonPlayer _kickPlayer = kickPlayer as PhotonPlayer;
            if(_kickPlayer == null)
            {
                return; 
            }

            PhotonNetwork.CloseConnection(_kickPlayer);
        }
        
        /// <summary>
        /// Posts a public chat message at 5 wins and at every multiple of 10. For example, 5 and 20
        /// are announced, while 15 is not.
        /// </summary>
        private void SendMessageWinPoint(int winPoint)
        {
            if (winPoint == 5 || winPoint % 10 == 0)
            {
                ChatMgr.GetChatChannel(ChatMgr.ChannelType.Public).SendCustomMessage("WINNINGCOUNT", string.Empty,winPoint.ToString());

            }
        }

        /// <summary>
        /// Returns the team from the local slot's stored info. It returns -1 when there is no room,
        /// no property table, no myPlayerKey entry, or the entry does not decode to an
        /// ArenaPlayerInfo.
        /// </summary>
        public override int GetTeamType()
        {
            object _object;
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.CustomProperties != null)
            {
                if (PhotonNetwork.room.CustomProperties.ContainsKey(myPlayerKey) == true)
                {
                    if (PhotonNetwork.room.CustomProperties.TryGetValue(myPlayerKey, out _object) == true)
                    {
                        ArenaPlayerInfo _playerInfo = Util.ByteArrayToObject((byte[])_object) as ArenaPlayerInfo;
                        if (_playerInfo != null)
                        {
                            return (int)_playerInfo.teamType;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the cached myInfo from CreateRoomType rather than decoding the slot, so wins or
        /// ready changes written to the room by PlayEnd do not appear in it. It returns null if the
        /// slot key is absent.
        /// </summary>
        public override ArenaPlayerInfo GetMyPlayerInfo()
        {
            if (PhotonNetwork.room != null &&
                PhotonNetwork.room.CustomProperties != null &&
                PhotonNetwork.room.CustomProperties.ContainsKey(myPlayerKey) == true &&
                myInfo != null)
            {
                return myInfo;
            }

            return null;
        }

        /// <summary>
        /// Confirms the given player is in playerList by reference, then returns the first slot
        /// whose stored name equals that player's NickName. It returns null if there is no match or
        /// the argument is not a PhotonPlayer.
        /// </summary>
        public override ArenaPlayerInfo GetPlayerInfo(object player)
        {
            PhotonPlayer _photonPlayer = player as PhotonPlayer;
            if(_photonPlayer != null)
            {
                for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                {
                    if (_photonPlayer == PhotonNetwork.playerList[i])
                    {
                        for (int j = 0; j < allPlayers.Length; j++)
                        {
                            object _object;
                            if (GetRoomProperties().TryGetValue(allPlayers[j], out _object))
                            {                                
                                if (_object.GetType() != typeof(int))
                                {
                                    ArenaPlayerInfo _targetPlayerInfo = Util.ByteArrayToObject((byte[])_object) as ArenaPlayerInfo;
                                    if (_targetPlayerInfo != null)
                                    {
                                        if (_targetPlayerInfo.name == PhotonNetwork.playerList[i].NickName)
                                        {
                                            return _targetPlayerInfo;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// indx is a position in PhotonNetwork.playerList and must be in the range 0 to Length − 1.
        /// The player's NickName is matched against the stored name of each occupied slot in
        /// allPlayers order, and the first match is returned.
        /// </summary>
        public override ArenaPlayerInfo GetPlayerInfo(int indx)
        {
            for (int j = 0; j < allPlayers.Length; j++)
            {
                object _object;
                if (GetRoomProperties().TryGetValue(allPlayers[j], out _object))
                {
                    if (_object.GetType() != typeof(int))
                    {
                        ArenaPlayerInfo _targetPlayerInfo = Util.ByteArrayToObject((byte[])_object) as ArenaPlayerInfo;
                        if (_targetPlayerInfo != null)
                        {
                            if (_targetPlayerInfo.name == PhotonNetwork.playerList[indx].NickName)
                            {
                                return _targetPlayerInfo;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
