using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 아레나 네트워크 관리자 (네트워크 종류별 구현의 공통 창구)
	/// 방/플레이어 정보는 방의 Custom Property 로 주고받는다.
	/// 인스턴스는 씬이 바뀌어도 유지된다. (방 화면 -> 대전 씬)
	/// </summary>
	public abstract class ArenaNetworkMgr
	{
		public enum NetworkType
		{
			Photon,
		}

		/// <summary>
		/// 방 타입 (Room Property "C1" 값, 로비 검색 조건)
		/// </summary>
		public enum RoomType
		{
			Friendship = 0,
			Deathmatch = 1,
		}

		/// <summary>
		/// 방 슬롯에 들어있는 플레이어 정보 (Util.ObjectToByteArray 로 직렬화해서 Room Property 에 넣는다)
		/// </summary>
		[System.Serializable]
		public class ArenaPlayerInfo
		{
			public long								id;
			public long								exp;
			public string							name;
			public int								level;
			public string							guildName;
			public string							guildFlag;
			public int								wins;
			public bool								bReady;
			public int								ping;
			public TeamType							teamType;
			public int								slotNum;
			public List<BMNet.InventoryData>		listEquipped;
		}

		#region Instance
		/// <summary>
		/// Instance 를 처음 사용하기 전에 설정한다.
		/// </summary>
		public static NetworkType					networkType			= NetworkType.Photon;

		private static ArenaNetworkMgr				m_Instance			= null;
		public static ArenaNetworkMgr				Instance
		{
			get
			{
				if(m_Instance == null)
				{
					switch(networkType)
					{
					case NetworkType.Photon:
						m_Instance				= new ArenaNetworkPhoton();
						break;
					}
				}

				return m_Instance;
			}
		}
		#endregion

		#region Room Keys
		// 방 타입 (로비 검색용 C0 ~ C9 중 C1)
		public readonly string						roomType			= "C1";

		// 팀 슬롯 (ArenaPlayerSlot 의 "b" / "r" + 번호)
		public readonly string						bluePlayer1			= "b1";
		public readonly string						bluePlayer2			= "b2";
		public readonly string						bluePlayer3			= "b3";
		public readonly string						redPlayer1			= "r1";
		public readonly string						redPlayer2			= "r2";
		public readonly string						redPlayer3			= "r3";

		public readonly string[]					bluePlayers;
		public readonly string[]					redPlayers;
		public readonly string[]					allPlayers;

		// 1:1 방 정보 (StateArenaRoom)
		public readonly string						keyUserName			= "un";
		public readonly string						keyUserLevel		= "ul";
		public readonly string						keyUserHead			= "uh";
		public readonly string						keyUserPing			= "up";
		public readonly string						keyUserWins			= "uw";
		public readonly string						keyOtherName		= "on";
		public readonly string						keyOtherLevel		= "ol";
		public readonly string						keyOtherHead		= "oh";
		public readonly string						keyOtherPing		= "op";
		public readonly string						keyOtherWins		= "ow";
		#endregion

		#region Client
		/// <summary>
		/// 아레나 서버 주소 또는 리젼 코드
		/// </summary>
		protected string							arenaServerUrl		= string.Empty;
		/// <summary>
		/// 초대 받은 방 이름 (로비 접속 후 입장)
		/// </summary>
		private string								invitedRoomName		= string.Empty;

		/// <summary>
		/// 내 슬롯 키
		/// </summary>
		public string								myPlayerKey			= string.Empty;
		/// <summary>
		/// 슬롯 이동 전의 키 (이동 중에만)
		/// </summary>
		public string								fromPlayerKey		= string.Empty;
		/// <summary>
		/// 슬롯 이동 전의 팀
		/// </summary>
		public TeamType								fromTeam			= TeamType.Blue;
		/// <summary>
		/// 내 슬롯에 넣은 정보
		/// </summary>
		public ArenaPlayerInfo						myInfo				= null;

		/// <summary>
		/// 대전 종류 (대전 씬으로 넘어갈 때 설정)
		/// </summary>
		public BMNet.MatchType						matchType;
		/// <summary>
		/// 대전 시작 때의 인원
		/// </summary>
		public int									matchPlayerCount	= 0;
		#endregion

		protected ArenaNetworkMgr()
		{
			bluePlayers		= new string[] { bluePlayer1, bluePlayer2, bluePlayer3 };
			redPlayers		= new string[] { redPlayer1, redPlayer2, redPlayer3 };
			allPlayers		= new string[] { bluePlayer1, bluePlayer2, bluePlayer3, redPlayer1, redPlayer2, redPlayer3 };
		}

		public void SetServerUrl(string url)
		{
			arenaServerUrl	= url;
		}

		public string GetServerUrl()
		{
			return arenaServerUrl;
		}

		public void SetInvitedRoomName(string roomName)
		{
			invitedRoomName	= roomName;
		}

		public string GetInvitedRoomName()
		{
			return invitedRoomName;
		}

		#region Connection
		public abstract IEnumerator ConnectToNameServerGetPing();
		public abstract void Connect(string version);
		public abstract void Disconnect();
		public abstract bool IsConnect();
		public abstract bool IsConnectedToNameServer();
		public abstract void SetAutoJoinLobby(bool flag);
		public abstract int GetPing();
		public abstract string GetServerAddress();
		public abstract string GetServer();
		#endregion

		#region Lobby
		public abstract bool InLobby();
		public abstract void JoinLobby(object param);
		public abstract void LeaveLobby();
		public abstract object[] GetRoomList();
		#endregion

		#region Room
		public abstract bool InRoom();
		public abstract void JoinRandomRoom();
		public abstract void JoinRandomRoom(object param);
		public abstract void JoinRoom(string name);
		public abstract void CreateRoom(params object[] _params);
		/// <summary>
		/// { RoomType, 최대 인원(byte), 방장 ArenaPlayerInfo, 로비, 공개 여부 }
		/// </summary>
		public abstract void CreateRoomType(params object[] _params);
		public abstract void LeaveRoom();
		public abstract void SetVisableRoom(bool flag);
		public abstract bool IsVisableRoom();
		public abstract void SetRoomOpened(bool flag);
		public abstract string GetRoomName();
		public abstract int GetRoomPlayerCount();
		public abstract int GetRoomPlayerMaxCount();
		public abstract int GetRoomPlayreNumber(string playerName);
		public abstract bool IsMasterClient();
		public abstract string GetMasterName();
		public abstract void CloseConnection(object kickPlayer);
		public abstract void PlayStart();
		public abstract void PlayEnd(int winPoint);
		public abstract void CheckPlayerStatusInRoom();
		#endregion

		#region Room Properties
		/// <summary>
		/// { 설정할 값 } 또는 { 설정할 값, 현재 값이 이것일 때만 설정 }
		/// </summary>
		public abstract void SetRoomProperties(params object[] _params);
		public abstract Dictionary<object, object> GetRoomProperties();
		public abstract void RemoveRoomProperty(object key);
		public abstract void MoveRoomProperty(object fromKey, object toKey, object value);
		public abstract void ChangeRoomProperty(object key, object value);
		#endregion

		#region Player
		public abstract void SetPlayerProperties(object param);
		public abstract void RemovePlayerProperty(object key);
		public abstract object[] GetPlayerList();
		public abstract string GetPlayerName();
		public abstract int GetPlayerID();
		public abstract int GetTeamType();
		public abstract ArenaPlayerInfo GetMyPlayerInfo();
		public abstract ArenaPlayerInfo GetPlayerInfo(object player);
		public abstract ArenaPlayerInfo GetPlayerInfo(int indx);
		public abstract void DestroyPlayerObjects(object targetPlayer);
		public abstract void DestroyPlayerObjects(int targetPlayerId);
		public abstract int AllocateViewID();
		#endregion
	}
}
