/*
 * Drives one client's path through an arena match on Photon. Once the arena data bundle has
 * loaded, it connects, joins an SQL lobby, joins or creates a room, and claims a team slot stored
 * as a room property. A slot key holds either an int (empty, written as 0) or a byte array that
 * serializes an ArenaPlayerInfo, and readers check the type before deserializing. Connection state
 * lives in local flags. The claimed slot key, the prior key, the team and this client's own info
 * live on the shared ArenaNetworkMgr singleton. Network callbacks update that state and re-raise
 * as public events, and room-property changes rebuild the player list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire {

	/// <summary>
	/// PUN calls the On... methods below by name. The public events re-expose them to other code.
	/// </summary>
	public class ArenaConnector : Photon.MonoBehaviour {

		/// <summary>
		/// 방을 생성 했는지?
		/// </summary>
		private bool bCreator = false;
		/// <summary>
		/// 참여한 로비 정보 (방 생성 시 사용)
		/// </summary>
		private TypedLobby newLobby = null;

		/// <summary>
		/// 스스로 룸에 들어갔는지 확인 flag ( OnJoinedRoom )
		/// </summary>
		private bool bJoinRoom = false;
		/// <summary>
		/// 들어 있는 룸에서 나왔으므로서 로비에 들어가있는지 확인 flag (OnJoinedLobby)
		/// </summary>
		private bool bJoinLobby = false;

		/// <summary>
		/// 파괴될 때 연결을 끊지 않음
		/// </summary>
		private bool bDontConnect = false;
		/// <summary>
		/// 로비를 나갔다 다시 들어가 방 목록을 갱신할지
		/// </summary>
		private bool bResearchRoomList = false;

		/// <summary>
		/// 연결이 자동으로 이루어질 지 체크
		/// </summary>
		public bool AutoConnect = true;
		/// <summary>
		/// 접속 버전
		/// </summary>
		public byte Version = 1 << 0;
		/// <summary>
		/// Update 에서 한번만 연결을 시도
		/// </summary>
		private bool ConnectInUpdate = true;

		/// <summary>
		/// 테스트용이라고 함
		/// </summary>
		private bool m_bTest = false;
		/// <summary>
		/// 시작함?
		/// </summary>
		private bool m_bStarted = false;

		/// <summary>
		/// Arena 타입으로 FriendShip 등의 분할 수치가 들어 있음
		/// </summary>
		private ArenaNetworkMgr.RoomType m_roomType;
		/// <summary>
		/// Arena Remind Second Count
		/// </summary>
		private float m_fRemindSec = 0.0f;

		/// <summary>
		/// Player들의 정보를 알수 있는 리스트
		/// </summary>
		private List<ArenaNetworkMgr.ArenaPlayerInfo> listArenaPlayers = new List<ArenaNetworkMgr.ArenaPlayerInfo>();

		#region - Event -
		/// <summary>
		/// Each event starts with an empty delegate, so raising it never needs a null check. The
		/// trailing comment names the callback that raises it, which passes its own argument or
		/// null.
		/// </summary>
		public event System.Action<object> EventLeftLobby  = delegate( object A){};                                    // OnLeftLobby
		public event System.Action<object> EventFailedToConnect  = delegate( object A){};                              // OnFailedToConnectToPhoton
		public event System.Action<object> EventConnectionFail  = delegate( object A){};                               // OnConnectionFail
		public event System.Action<object> EventJoinedLobby  = delegate( object A){};                                  // OnJoinedLobby
		public event System.Action<object> EventJoinRoomFailed  = delegate( object A){};                               // OnPhotonJoinRoomFailed
		public event System.Action<object> EventRandomJoinFailed  = delegate( object A){};                             // OnPhotonRandomJoinFailed
		public event System.Action<object> EventJoinedRoom  = delegate( object A){};                                   // OnJoinedRoom
		public event System.Action<object> EventLeftRoom  = delegate( object A){};                                     // OnLeftRoom
		public event System.Action<object> EventReceivedRoomListUpdate  = delegate( object A){};                       // OnReceivedRoomListUpdate
		public event System.Action<object> EventPlayerDisconnected  = delegate( object A){};                           // OnPhotonPlayerDisconnected
		public event System.Action<object> EventCustomRoomPropertiesChanged  = delegate( object A){};                  // OnPhotonCustomRoomPropertiesChanged
		#endregion // - Event -

		/// <summary>
		/// 현재 Arena 방 타입
		/// </summary>
		public ArenaNetworkMgr.RoomType ArenaRoomType { get { return m_roomType; } }
		/// <summary>
		/// Player들의 정보를 들을 수있
		/// </summary>
		public List<ArenaNetworkMgr.ArenaPlayerInfo> ListArenaPlayers { get { return listArenaPlayers; } }
		/// <summary>
		/// 남은 시간 (초)
		/// </summary>
		public float RemindSecond { get { return m_fRemindSec; } set { m_fRemindSec = value; } }

		/// <summary>
		/// 방장임? [read]
		/// </summary>
		public bool IsCreator { get { return bCreator; } }
		/// <summary>
		/// 방에 들어갔니? (Player [set][get])
		/// </summary>
		public bool isJoinRoom { get { return bJoinRoom; } set { bJoinRoom = value; } }
		/// <summary>
		/// 방에 나와서 로비에 들어갔니? (Player [set][get])
		/// </summary>
		public bool isJoinLobby { get { return bJoinLobby; } set { bJoinLobby = value; } }
		/// <summary>
		/// 연결하지 마. (Scene 변경  [set][get])
		/// </summary>
		public bool DontConnect { get { return bDontConnect; } set { bDontConnect = value; } }

		/// <summary>
		/// Each bundle goes through the same order: load the bundle, read the asset, initialize the
		/// manager, unload the bundle. This way a bundle is released once its data has been handed
		/// to SystemDataMgr. Default and localization data load only in test mode (see Awake). The
		/// arena data bundle loads in every mode.
		/// </summary>
		IEnumerator TestInit()
		{
			if (m_bTest)
			{
				yield return ResourcesMgr.LoadAssetBundle("defaultdata.10birds");
				SystemDataMgr.Instance.InitializeDefaultData();
				ResourcesMgr.UnloadAssetBundle("defaultdata.10birds");
				
				string savedLang = string.Empty;
				GameLanguage language = GameLanguage.KR;
				SaveDataMgr.LoadApplicationData<string>("?tag=LANGUAGE", out savedLang);
				
				// The bundle key joins "localize." with the lower-cased language name, and the
				// asset name appends the name as written. For example, KR gives the key
				// "localize.kr" and the asset "SystemData_Localize_KR".
				string local_key = Util.AppendString("localize.", language.ToString().ToLower());
				yield return ResourcesMgr.LoadAssetBundle(local_key);
				SystemData_Localize localizeData = ResourcesMgr.GetAssetBundle(local_key, Util.AppendString("SystemData_Localize_", language.ToString())) as SystemData_Localize;
				SystemDataMgr.Instance.LocalizeMgr.Initialize(localizeData.data);
				ResourcesMgr.UnloadAssetBundle(local_key);
			}
			
			string data_key = "arenadata.telrenix";
			yield return ResourcesMgr.LoadAssetBundle(data_key);
			SystemData_Arena ArenaData = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Arena") as SystemData_Arena;
			SystemDataMgr.Instance.ArenaMgr.Initialize(ArenaData.data);
			ResourcesMgr.UnloadAssetBundle(data_key);
			yield return null;
		}

		/// <summary>
		/// Selects Photon as the network type. A missing CampMgr instance switches on test mode,
		/// and the device's unique identifier becomes the player name. The duplicate checks in
		/// OnJoinedRoom and IsOverlapRoomProperties compare players by this name.
		/// </summary>
		void Awake()
		{
			ArenaNetworkMgr.networkType = ArenaNetworkMgr.NetworkType.Photon;

			if (CampMgr.Instance == null)
			{
				m_bTest = true;
				Player.Instance.Name = SystemInfo.deviceUniqueIdentifier;
			}
		}

		/// <summary>
		/// Start runs as a coroutine, so m_bStarted turns true only after TestInit's bundle loads
		/// finish. Update makes no connection attempt before then.
		/// </summary>
		IEnumerator Start()
		{
			yield return StartCoroutine(TestInit());
			m_bStarted = true;
		}

		/// <summary>
		/// The first frame after start-up with AutoConnect set does the single connection step,
		/// after which ConnectInUpdate stays false. If a session is already connected, it rebuilds
		/// the local flags from the live session and replays the lobby and room notifications.
		/// Otherwise it requests a connection with Version as a decimal string, so 1 gives "1".
		/// </summary>
		public virtual void Update()
		{
			if (m_bStarted && ConnectInUpdate && AutoConnect)
			{
				ConnectInUpdate = false;
				if (ArenaNetworkMgr.Instance.IsConnect())
				{
					bJoinLobby = ArenaNetworkMgr.Instance.InLobby();
					bJoinRoom = ArenaNetworkMgr.Instance.InRoom();
					bCreator = ArenaNetworkMgr.Instance.IsMasterClient();

					if (bJoinLobby)
						OnJoinedLobby();
					
					if (bJoinRoom)
					{
						object roomType;
						if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue("C1", out roomType))
							m_roomType = (ArenaNetworkMgr.RoomType)(int)roomType;
						
						EventJoinedRoom(null);
						
						// When the count differs from matchPlayerCount, ArenaNetworkMgr is asked
						// to check the room's players before the list is built.
						if (ArenaNetworkMgr.Instance.GetRoomPlayerCount() != ArenaNetworkMgr.Instance.matchPlayerCount)
							ArenaNetworkMgr.Instance.CheckPlayerStatusInRoom();
						
						SetPlayerLists();
						EventCustomRoomPropertiesChanged(null);
					}
				}
				else
					ArenaNetworkMgr.Instance.Connect(Version.ToString());
			}
			
			// The remaining time counts down by frame time and is clamped at zero. For example,
			// 0.1 left with a 0.3 s frame gives -0.2, which is stored as 0.
			m_fRemindSec -= Time.deltaTime;
			if (m_fRemindSec < 0f) m_fRemindSec = 0f;
		}

		/// <summary>
		/// Arena data is cleared on every destroy. The disconnect is skipped when DontConnect is
		/// set, which leaves the session up for the next instance, whose Update then finds
		/// IsConnect true.
		/// </summary>
		protected void OnDestroy()
		{
			newLobby = null;
			SystemDataMgr.Instance.ArenaMgr.Clear();
			
			if (bDontConnect)
				return;

			ArenaNetworkMgr.Instance.Disconnect();
		}

		#region - Network -
		/// <summary>
		/// Each call builds a new SQL lobby named "Arena1" and keeps it in newLobby, which
		/// CreateRoom passes along with the room settings. newLobby stays null until this runs.
		/// </summary>
		private void RequestJoinLobby()
		{
			newLobby = new TypedLobby("Arena1", LobbyType.SqlLobby);
			ArenaNetworkMgr.Instance.JoinLobby(newLobby);
		}
		private void RequestLeaveLobby()
		{
			ArenaNetworkMgr.Instance.LeaveLobby();
		}
		
		public virtual void OnConnectedToPhoton()
		{
			// The Photon nickname must match Player.Instance.Name. Slot cleanup on disconnect
			// compares ArenaPlayerInfo.name with PhotonPlayer.NickName.
			PhotonNetwork.playerName = Player.Instance.Name;
		}

		/// <summary>
		/// The connection flow chains here: connect, then master, then the lobby request, whose
		/// success arrives in OnJoinedLobby.
		/// </summary>
		public virtual void OnConnectedToMaster()
		{
			RequestJoinLobby();
		}

		public virtual void OnLeftLobby()
		{
			// When ReSearchListRooms set the flag, it is cleared and the lobby is rejoined, so
			// leaving and re-entering refreshes the room list. The left-lobby event fires in
			// either case.
			if (bResearchRoomList)
			{
				bResearchRoomList = false;
				RequestJoinLobby();
			}

			EventLeftLobby(null);
		}

		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
			EventFailedToConnect(cause);
		}

		public virtual void OnConnectionFail(DisconnectCause cause)
		{
			EventConnectionFail(cause);
		}

		public virtual void OnJoinedLobby()
		{
			bJoinLobby = true;
			EventJoinedLobby(null);
		}

		/// <summary>
		/// A failed direct join resets bJoinRoom and falls back to creating a room of the last
		/// requested type. Friendship rooms get 2 player places and Deathmatch rooms get 6. Any
		/// other type creates no room.
		/// </summary>
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
			bJoinRoom = false;
			switch (m_roomType)
			{
				case ArenaNetworkMgr.RoomType.Friendship:
					CreateRoom(m_roomType, 2);
					break;
				case ArenaNetworkMgr.RoomType.Deathmatch:
					CreateRoom(m_roomType, 6);
					break;
			}
			EventJoinRoomFailed(codeAndMsg);
		}

		/// <summary>
		/// Uses the same type-to-size fallback as a failed direct join. bJoinRoom is left as
		/// JoinRandomRoom set it.
		/// </summary>
		public virtual void OnPhotonRandomJoinFailed()
		{
			switch (m_roomType)
			{
				case ArenaNetworkMgr.RoomType.Friendship:
					CreateRoom(m_roomType, 2);
					break;
				case ArenaNetworkMgr.RoomType.Deathmatch:
					CreateRoom(m_roomType, 6);
					break;
			}
			EventRandomJoinFailed(null);
		}

		/// <summary>
		/// Builds the host's ArenaPlayerInfo already marked ready, on the Blue team in slot 0. It
		/// sends the type, size, info, lobby and visibility as one object array in that order. In
		/// test mode, id, exp and level are 0 and no equipment is sent. bCreator and bJoinRoom are
		/// set right after the request, so JoinRandomRoom and ReSearchListRooms refuse to run
		/// meanwhile.
		/// </summary>
		public void CreateRoom(ArenaNetworkMgr.RoomType roomType, byte maxPlayers, bool isVisable = true)
		{
			m_roomType = roomType;

			List<BMNet.InventoryData> equippedItems = (!m_bTest ? Player.Instance.InvenMgr.GetEquippedItems() : null);
			ArenaNetworkMgr.ArenaPlayerInfo info = new ArenaNetworkMgr.ArenaPlayerInfo();
			info.id = (!m_bTest ? WebController.Instance.character_sn : 0);
			info.exp = (!m_bTest ? Player.Instance.EXP : 0);
			info.name = Player.Instance.Name;
			info.guildName = Player.Instance.Guild;
			info.guildFlag = Util.GetGuildEmblem(Player.Instance.Emblem);
			info.level = (!m_bTest ? Player.Instance.Level : 0);
			info.wins = 0;
			info.bReady = true;
			info.ping = 0;
			info.teamType = TeamType.Blue;
			info.slotNum = 0;
			info.listEquipped = equippedItems;
			
			ArenaNetworkMgr.Instance.CreateRoomType(new object[] {roomType, maxPlayers, info, newLobby, isVisable});
			
			bCreator = true;
			bJoinRoom = true;
		}

		/// <summary>
		/// Handles entering a room in three parts. First, a non-host outside test mode scans both
		/// teams for info with its own name and leaves at the first match. Next, the host refreshes
		/// its ping. Finally, a joining client reads the type from "C1" and claims a free slot,
		/// returning without a claim when both teams are full.
		/// </summary>
		public void OnJoinedRoom()
		{
			bJoinLobby = false;
			
			// 한 유저가 Local 에 두번 접속되는 경우?!
			if (ArenaNetworkMgr.Instance.IsMasterClient() == false && !m_bTest)
			{
				int i = 0;
				object infoValue;
				ArenaNetworkMgr.ArenaPlayerInfo info = null;

				for(i = 0 ; i < ArenaNetworkMgr.Instance.bluePlayers.Length; i++) {
					if(ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.bluePlayers[i], out infoValue) 
					   && infoValue.GetType() != typeof(int)) {
						info = Util.ByteArrayToObject((byte[])infoValue)
							as ArenaNetworkMgr.ArenaPlayerInfo;
						
						// 로비에서 Join 버튼을 연타 했을 때 Network 접속이 두번 이루어지는 문제가 있음
						// 이미 방에 자신이 들어가 있으면 방에서 나간다 ..
						if(info.name == Player.Instance.Name) {
							ArenaNetworkMgr.Instance.LeaveRoom();
							return;
						}
					}
				}
				
				for(i = 0 ; i < ArenaNetworkMgr.Instance.redPlayers.Length; i++) {
					if(ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.redPlayers[i], out infoValue) 
					   && infoValue.GetType() != typeof(int)) {
						info = Util.ByteArrayToObject((byte[])infoValue)
							as ArenaNetworkMgr.ArenaPlayerInfo;
						
						// 로비에서 Join 버튼을 연타 했을 때 Network 접속이 두번 이루어지는 문제가 있음
						// 이미 방에 자신이 들어가 있으면 방에서 나간다 ..
						if(info.name == Player.Instance.Name) {
							ArenaNetworkMgr.Instance.LeaveRoom();
							return;
						}
					}
				}
			}
			
			EventJoinedRoom(null);

			ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
			
			// The host changes only the ping in the info already stored under myPlayerKey and
			// writes the rest back as stored.
			if (ArenaNetworkMgr.Instance.IsMasterClient())
			{
				object playerinfo;
				if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out playerinfo) 
				    && playerinfo.GetType() != typeof(int)) 
				{
					ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])playerinfo)
						as ArenaNetworkMgr.ArenaPlayerInfo;
					if (info != null)
					{
						info.ping = ArenaNetworkMgr.Instance.GetPing();
						
						ht.Add(ArenaNetworkMgr.Instance.myPlayerKey, Util.ObjectToByteArray(info));
						ArenaNetworkMgr.Instance.SetRoomProperties(ht);
					}
				}
			}
			else
			{
				object arenaType;
				if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue("C1", out arenaType))
					m_roomType = (ArenaNetworkMgr.RoomType)(int)arenaType;
				
				// A slot is free when its key is absent or holds an int. Free keys are collected
				// in bluePlayers order, and byte-array values count as taken.
				List<string> blueSlots = new List<string>();
				int blueSlotsCount = 0;
				for (int i = 0; i < ArenaNetworkMgr.Instance.bluePlayers.Length; i++)
				{
					object value;
					if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.bluePlayers[i], out value))
					{
						if (value.GetType() != typeof(int)) 
							blueSlotsCount++;
						else
							blueSlots.Add(ArenaNetworkMgr.Instance.bluePlayers[i]);
					}
					else
						blueSlots.Add(ArenaNetworkMgr.Instance.bluePlayers[i]);
				}
				
				List<string> redSlots = new List<string>();
				int redSlotsCount = 0;
				for (int i = 0; i < ArenaNetworkMgr.Instance.redPlayers.Length; i++)
				{
					object value;
					if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.redPlayers[i], out value))
					{
						if (value.GetType() != typeof(int)) 
							redSlotsCount++;
						else
							redSlots.Add(ArenaNetworkMgr.Instance.redPlayers[i]);
					}
					else
						redSlots.Add(ArenaNetworkMgr.Instance.redPlayers[i]);
				}
				
				if (blueSlotsCount == ArenaNetworkMgr.Instance.bluePlayers.Length && 
				    redSlotsCount == ArenaNetworkMgr.Instance.redPlayers.Length)
				    return;
				
				// The client joins the team with fewer taken slots, choosing Blue on a tie, and
				// takes that team's first free key. For example, 2 blue taken and 1 red taken
				// gives Red.
				TeamType targetTeam = (blueSlotsCount > redSlotsCount) ? TeamType.Red : TeamType.Blue;
				string targetTeamKey = (blueSlotsCount > redSlotsCount) ? redSlots[0] : blueSlots[0];
				// Removing every non-digit and parsing the rest gives a one-based number, stored
				// zero-based below. A key whose only digits are 3 gives slotNum 2.
				int targetSlotNum = int.Parse(System.Text.RegularExpressions.Regex.Replace(targetTeamKey, @"\D", string.Empty));
				List<BMNet.InventoryData> equippedItems = (!m_bTest ? Player.Instance.InvenMgr.GetEquippedItems() : null);
				
				// Create Client Information
				ArenaNetworkMgr.ArenaPlayerInfo info = new ArenaNetworkMgr.ArenaPlayerInfo();
				info.id = (!m_bTest ? WebController.Instance.character_sn : 0);
				info.exp = (!m_bTest ? Player.Instance.EXP : 0);
				info.name = Player.Instance.Name;
				info.guildName = Player.Instance.Guild;
				info.guildFlag = Util.GetGuildEmblem(Player.Instance.Emblem);
				info.level = (!m_bTest ? Player.Instance.Level : 0);
				info.wins = 0;
				// A joining client starts not ready and carries its current ping, unlike the host
				// info built in CreateRoom.
				info.bReady = false;
				info.ping = ArenaNetworkMgr.Instance.GetPing();
				info.teamType = targetTeam;
				info.slotNum = targetSlotNum - 1;
				info.listEquipped = equippedItems;
				byte[] bytepInfo = Util.ObjectToByteArray(info);
				
				ht.Add(targetTeamKey, bytepInfo);
				
				ExitGames.Client.Photon.Hashtable httarget = new ExitGames.Client.Photon.Hashtable();
				httarget.Add(targetTeamKey, 0);
				
				// 빈 슬롯(값이 0)일 때만 자신의 정보로 설정됨
				ArenaNetworkMgr.Instance.SetRoomProperties(ht, httarget);
				// The key, team and info are recorded right after the request, without waiting for
				// confirmation. An empty fromPlayerKey tells IsOverlapRoomProperties to pick a
				// fresh free slot if another client's info turns up under this key.
				ArenaNetworkMgr.Instance.myPlayerKey = targetTeamKey;
				ArenaNetworkMgr.Instance.fromPlayerKey = string.Empty;
				ArenaNetworkMgr.Instance.fromTeam = targetTeam;
				ArenaNetworkMgr.Instance.myInfo = info;
			}
		}

		/// <summary>
		/// Runs only from the lobby with no room pending. bJoinRoom is set before the request, so
		/// repeated calls are ignored until OnLeftRoom or OnPhotonJoinRoomFailed clears it. The
		/// level range comes from the player data row for the current level. For example, type 1
		/// with range 5 to 15 gives "C1 = 1 AND C0 &gt;= 5 AND C0 &lt;= 15".
		/// </summary>
		public void JoinRandomRoom(ArenaNetworkMgr.RoomType roomType)
		{
			if(bJoinRoom || !bJoinLobby) 
				return;
			
			m_roomType = roomType;
			bJoinRoom = true;
			
			SDataPlayer data = SystemDataMgr.Instance.PlayerMgr.Find(Player.Instance.Level);
			int minLevel = data.QuickMinLevel;
			int maxLevel = data.QuickMaxLevel;
			// C1(RoomType) Condition 0~1 , C0(MinLevel) Condition 0~
			string strAll = string.Format("C1 = {0} AND C0 >= {1} AND C0 <= {2}", 
			                              (int)m_roomType, minLevel, maxLevel);
			ArenaNetworkMgr.Instance.JoinRandomRoom(strAll);
		}

		/// <summary>
		/// Calls PlayStart first, then publishes the map id under "mi". MoveTeamProperties and the
		/// host's disconnect handling write null to the same key.
		/// </summary>
		public void SetMapId(int id)
		{
			ArenaNetworkMgr.Instance.PlayStart();
			
			ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
			ht.Add("mi", id);
			
			ArenaNetworkMgr.Instance.SetRoomProperties(ht);
		}

		/// <summary>
		/// Moves an entry in one property write: fromKey becomes 0, toKey gets value, and the map
		/// choice under "mi" is cleared. httarget pairs toKey with 0, the empty-slot value. The
		/// room is reopened before the write.
		/// </summary>
		public void MoveTeamProperties(object fromKey, object toKey, object value)
		{
			ArenaNetworkMgr.Instance.SetRoomOpened(true);
			ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
			ExitGames.Client.Photon.Hashtable httarget = new ExitGames.Client.Photon.Hashtable();
			
			ht.Add(fromKey, 0);
			ht.Add(toKey, value);
			ht.Add("mi", null);
			httarget.Add(toKey, 0);
			
			ArenaNetworkMgr.Instance.SetRoomProperties(ht, httarget);
			ht.Clear(); ht = null;
			httarget.Clear(); httarget = null;
		}

		/// <summary>
		/// Allowed only from the lobby with no room pending. It raises bResearchRoomList and leaves
		/// the lobby, and OnLeftLobby then rejoins it, which refreshes the room list.
		/// </summary>
		public void ReSearchListRooms()
		{
			if(bJoinRoom || !bJoinLobby) 
				return;
			
			bResearchRoomList = true;
			RequestLeaveLobby();
		}

		/// <summary>
		/// When this client's key holds player info, its slot is set to 0, with httarget pairing
		/// the key with the bytes just read. If the key holds an int or is missing, nothing is
		/// written. The room is left in every case.
		/// </summary>
		public void LeaveRoom()
		{
			ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
			ExitGames.Client.Photon.Hashtable httarget = new ExitGames.Client.Photon.Hashtable();
			
			object playerinfo;
			if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out playerinfo)
			    && playerinfo.GetType() != typeof(int)) {
				ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])playerinfo)
					as ArenaNetworkMgr.ArenaPlayerInfo;
				
				httarget.Add(ArenaNetworkMgr.Instance.myPlayerKey, Util.ObjectToByteArray(info));
				
				// 자신의 슬롯을 비운다
				ht.Add(ArenaNetworkMgr.Instance.myPlayerKey, 0);
				
				ArenaNetworkMgr.Instance.SetRoomProperties(ht, httarget);
			}
			
			ArenaNetworkMgr.Instance.LeaveRoom();
			
			ht.Clear(); ht = null;
			httarget.Clear(); httarget = null;
		}

		public void OnLeftRoom()
		{
			// Clearing the slot bookkeeping lets a later OnJoinedRoom start unclaimed. While
			// myInfo is null, IsOverlapRoomProperties returns false at once.
			bCreator = false;
			bJoinRoom = false;
			ArenaNetworkMgr.Instance.fromPlayerKey = string.Empty;
			ArenaNetworkMgr.Instance.myPlayerKey = string.Empty;
			ArenaNetworkMgr.Instance.myInfo = null;
			
			EventLeftRoom(null);
		}

		public void ActiveLeftRoom()
		{
			if (PhotonNetwork.room != null)
			{
			}
		}

		public void OnReceivedRoomListUpdate()
		{
			EventReceivedRoomListUpdate(null);
		}

		public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
		{
			// bCreator is recomputed first because the master role can pass to this client when
			// another player leaves. The room is reopened since a place is now free. After the
			// event, nothing more happens when the departed name equals the master name.
			// Otherwise, the host marks itself ready, sets C0 and clears "mi", then zeroes the
			// departed player's slots in one write. Any other client marks itself not ready.
			bCreator = ArenaNetworkMgr.Instance.IsMasterClient();
			
			ArenaNetworkMgr.Instance.SetRoomOpened(true);
			
			EventPlayerDisconnected(otherPlayer);
			
			// 방장이 나간건 아닌지 확인
			if (otherPlayer.NickName == ArenaNetworkMgr.Instance.GetMasterName()) return;
			
			ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
			ExitGames.Client.Photon.Hashtable httarget = new ExitGames.Client.Photon.Hashtable();
			
			ArenaNetworkMgr.ArenaPlayerInfo info;
			if (bCreator)
			{
				object playerinfo;
				if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out playerinfo)
				    && playerinfo.GetType() != typeof(int)) {
					info = Util.ByteArrayToObject((byte[])playerinfo) 
						as ArenaNetworkMgr.ArenaPlayerInfo;
					
					httarget.Add(ArenaNetworkMgr.Instance.myPlayerKey, Util.ObjectToByteArray(info));
					
					info.bReady = true;
					ht.Add(ArenaNetworkMgr.Instance.myPlayerKey, Util.ObjectToByteArray(info));
					// C0 is the value JoinRandomRoom's SQL filter checks, so random joins now
					// compare against this host's level.
					ht.Add("C0", Player.Instance.Level);
					
					ArenaNetworkMgr.Instance.SetRoomProperties(ht, httarget);
				}
				
				// 맵 정보 초기화
				ht.Clear();
				ht.Add("mi", null);
				ArenaNetworkMgr.Instance.SetRoomProperties(ht);
				
				ht.Clear();
				httarget.Clear();
				
				RemovePlayerRoomProperties(otherPlayer, ArenaNetworkMgr.Instance.bluePlayers, ht);
				RemovePlayerRoomProperties(otherPlayer, ArenaNetworkMgr.Instance.redPlayers, ht);
				ArenaNetworkMgr.Instance.SetRoomProperties(ht);
			}
			else
			{
				object playerinfo;
				if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out playerinfo)
				    && playerinfo.GetType() != typeof(int)) {
					info = Util.ByteArrayToObject((byte[])playerinfo) 
						as ArenaNetworkMgr.ArenaPlayerInfo;
					
					httarget.Add(ArenaNetworkMgr.Instance.myPlayerKey, Util.ObjectToByteArray(info));
					
					info.bReady = false;
					ht.Add(ArenaNetworkMgr.Instance.myPlayerKey, Util.ObjectToByteArray(info));
					
					ArenaNetworkMgr.Instance.SetRoomProperties(ht, httarget);
				}
			}
			ht.Clear(); ht = null;
			httarget.Clear(); httarget = null;
		}
		#endregion // - Network -

		#region - CustomEvent -

		// 룸 프로퍼티가 변경되면 호출됨
		private void OnPhotonCustomRoomPropertiesChanged()
		{
			// The room closes once the player count reaches its maximum. The list rebuild and the
			// event run only when IsOverlapRoomProperties wrote no duplicate cleanup on this
			// change.
			if (ArenaNetworkMgr.Instance.GetRoomPlayerCount() == ArenaNetworkMgr.Instance.GetRoomPlayerMaxCount())
				ArenaNetworkMgr.Instance.SetRoomOpened(false);

			if (!IsOverlapRoomProperties())
			{
				SetPlayerLists();
				EventCustomRoomPropertiesChanged(null);
			}
		}

		#endregion // - CustomEvent -
		
		/// <summary>
		/// Adds a key-to-0 entry into the caller's table for each slot whose info name equals the
		/// departed NickName. It writes nothing itself, so the caller can send the blue and red
		/// removals together.
		/// </summary>
		private void RemovePlayerRoomProperties(PhotonPlayer otherPlayer, string[] players, ExitGames.Client.Photon.Hashtable ht)
		{
			for (int i = 0; i < players.Length; i++)
			{
				object playerinfo;
				if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(players[i], out playerinfo)
				    && playerinfo.GetType() != typeof(int)) {
					ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])playerinfo) 
						as ArenaNetworkMgr.ArenaPlayerInfo;
					if (info != null && info.name == otherPlayer.NickName) ht.Add(players[i], 0);
				}
			}
		}
		
		/// <summary>
		/// Reconciles this client's slot with the room and returns true only when it wrote a
		/// cleanup for a duplicate. If the info under myPlayerKey names someone else, the claim was
		/// lost. With no fromPlayerKey, the client picks and claims a free slot as OnJoinedRoom
		/// does. Otherwise it adopts fromPlayerKey and updates only the local info. Afterwards,
		/// other slots carrying myInfo's name are zeroed.
		/// </summary>
		private bool IsOverlapRoomProperties()
		{
			// With no recorded own info, before a claim or after OnLeftRoom, there is nothing to
			// reconcile.
			if (ArenaNetworkMgr.Instance.myInfo == null) return false;

			object playerinfo;
			if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out playerinfo) 
			    && playerinfo.GetType() != typeof(int)) {
				ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])playerinfo) 
					as ArenaNetworkMgr.ArenaPlayerInfo;
				if (info.name != ArenaNetworkMgr.Instance.myInfo.name)
				{
					ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
					ExitGames.Client.Photon.Hashtable httarget = new ExitGames.Client.Photon.Hashtable();
					
					string mykey = ArenaNetworkMgr.Instance.fromPlayerKey;
					TeamType teamType = ArenaNetworkMgr.Instance.fromTeam;
					if (string.IsNullOrEmpty(mykey))
					{
						List<string> blueSlots = new List<string>();
						int blueSlotsCount = 0;
						for (int i = 0; i < ArenaNetworkMgr.Instance.bluePlayers.Length; i++)
						{
							object value;
							if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.bluePlayers[i], out value))
							{
								if (value.GetType() != typeof(int)) 
									blueSlotsCount++;
								else
									blueSlots.Add(ArenaNetworkMgr.Instance.bluePlayers[i]);
							}
							else
								blueSlots.Add(ArenaNetworkMgr.Instance.bluePlayers[i]);
						}
						List<string> redSlots = new List<string>();
						int redSlotsCount = 0;
						for (int i = 0; i < ArenaNetworkMgr.Instance.redPlayers.Length; i++)
						{
							object value;
							if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.redPlayers[i], out value))
							{
								if (value.GetType() != typeof(int)) 
									redSlotsCount++;
								else
									redSlots.Add(ArenaNetworkMgr.Instance.redPlayers[i]);
							}
							else
								redSlots.Add(ArenaNetworkMgr.Instance.redPlayers[i]);
						}
						// When both teams are full, no claim is made and mykey stays empty, so
						// myPlayerKey below also becomes empty.
						if (blueSlotsCount != ArenaNetworkMgr.Instance.bluePlayers.Length || 
						    redSlotsCount != ArenaNetworkMgr.Instance.redPlayers.Length)
						{
							TeamType targetTeam = (blueSlotsCount > redSlotsCount) ? TeamType.Red : TeamType.Blue;
							string targetTeamKey = (blueSlotsCount > redSlotsCount) ? redSlots[0] : blueSlots[0];
							mykey = targetTeamKey;
							teamType = targetTeam;
							
							int targetSlotNum = int.Parse(System.Text.RegularExpressions.Regex.Replace(mykey, @"\D", string.Empty));
							ArenaNetworkMgr.Instance.myInfo.slotNum = targetSlotNum - 1;
							ArenaNetworkMgr.Instance.myInfo.teamType = teamType;
							ht.Add(targetTeamKey, Util.ObjectToByteArray(ArenaNetworkMgr.Instance.myInfo));
							httarget.Add(targetTeamKey, 0);
							// ReSet Opened ( Changed To )
							ArenaNetworkMgr.Instance.SetRoomProperties(ht, httarget);
						}
					}
					else
					{
						// With a prior key recorded, no property is written. Only the local slot
						// number and team are updated to match that key.
						int targetSlotNum = int.Parse(System.Text.RegularExpressions.Regex.Replace(mykey, @"\D", string.Empty));
						ArenaNetworkMgr.Instance.myInfo.slotNum = targetSlotNum - 1;
						ArenaNetworkMgr.Instance.myInfo.teamType = teamType;
					}
					
					// client info 재설정
					ArenaNetworkMgr.Instance.myPlayerKey = mykey;
					ArenaNetworkMgr.Instance.fromPlayerKey = string.Empty;
				}
				else
					ArenaNetworkMgr.Instance.fromPlayerKey = string.Empty;
			}
			
			// The scan skips this client's own key. Any other slot whose info carries this
			// client's name is a duplicate entry for the same player.
			for (int i = 0 ; i < ArenaNetworkMgr.Instance.allPlayers.Length ; i++)
			{
				if (ArenaNetworkMgr.Instance.allPlayers[i] != ArenaNetworkMgr.Instance.myPlayerKey && 
				    ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.allPlayers[i], out playerinfo) 
				    && playerinfo.GetType() != typeof(int))
				{
					ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])playerinfo) 
						as ArenaNetworkMgr.ArenaPlayerInfo;
					if (ArenaNetworkMgr.Instance.myInfo.name == info.name)
					{
						// -- Remove Duplicate Data --
						ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
						ExitGames.Client.Photon.Hashtable httarget = new ExitGames.Client.Photon.Hashtable();
						
						// UnSet Room Properties
						ht.Add(ArenaNetworkMgr.Instance.allPlayers[i], 0);
						
						// ReSet Opened ( Changed To )
						httarget.Add(ArenaNetworkMgr.Instance.allPlayers[i], playerinfo);
						// The duplicate slot is set to 0, with httarget pairing it with the value
						// just read. Returning at the first match means at most one duplicate is
						// removed per call.
						ArenaNetworkMgr.Instance.SetRoomProperties(ht, httarget);
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Rebuilds listArenaPlayers from the room properties, blue slots first and then red, each
		/// in key order. It skips int slots and values that do not deserialize to ArenaPlayerInfo.
		/// The same list object is reused, so holders of ListArenaPlayers see the new contents.
		/// </summary>
		private void SetPlayerLists()
		{
			listArenaPlayers.Clear();
			
			for (int i = 0; i < ArenaNetworkMgr.Instance.bluePlayers.Length; i++)
			{
				object value;
				if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.bluePlayers[i], out value) 
				    && value.GetType() != typeof(int))
				{
					ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])value) 
						as ArenaNetworkMgr.ArenaPlayerInfo;
					if (info != null) listArenaPlayers.Add(info);
				}
			}
			
			for (int i = 0; i < ArenaNetworkMgr.Instance.redPlayers.Length; i++)
			{
				object value;
				if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.redPlayers[i], out value) 
				    && value.GetType() != typeof(int))
				{
					ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])value) 
						as ArenaNetworkMgr.ArenaPlayerInfo;
					if (info != null) listArenaPlayers.Add(info);
				}
			}
		}
	}
}
