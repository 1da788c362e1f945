/*
 * Lobby HUD state for the arena. It offers friendship and deathmatch matching, room creation and
 * an optimize checkbox, and it shows the daily arena coin count, a gauge and a reward timer.
 * Initialize runs once, reads the stored optimize setting and requests arena data from the web
 * controller. The reply reveals the coin widgets, which Awake hides. Choosing a match type starts
 * a random join through ArenaConnector and switches to ArenaConnecting.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	public class					HUDState_ArenaLobby	: HUDState
	{
		public ArenaConnector		m_netConnector;

		#region HUD key
		/// <summary>
		/// PlayerPrefs key for the optimize setting, stored as 0 or 1.
		/// </summary>
		private const string		m_keyArenaOptimize	= "ArenaOptimize";
		#endregion

		#region HUD Controls
		////////////////////////////////////////////////////////////////////////
		// Controls
		[Header("Controls")]
		public ButtonDataBinding	m_btFriendship;
		public ButtonDataBinding	m_btDeathMatch;
		public ButtonDataBinding	m_btRank;
		public ButtonDataBinding	m_btCreate;

		public dfCheckbox			m_checkOptimize;

		public dfLabel				m_labelInfoStatus;
		#endregion

		public dfLabel				m_labelArenaCoinsTime;
		public dfLabel				m_labelArenaCoins;
		public dfSprite				m_sprArenaCoinsGauge;

		#region event
		private void				Awake()
		{
			m_stateName				= "ArenaLobby";

			m_labelInfoStatus.IsVisible				= false;
			m_labelArenaCoins.IsVisible				= false;
			m_labelArenaCoinsTime.IsVisible			= false;
			m_sprArenaCoinsGauge.IsVisible			= false;
		}
		#endregion

		public override void		Initialize(HudMng hudMng, int state)
		{
			if(m_bInitialize == true)
				return;

			m_bInitialize		= true;

			if(PlayerPrefs.HasKey(m_keyArenaOptimize) == true)
				GameCore.IsArenaOptimize			= System.Convert.ToBoolean(PlayerPrefs.GetInt(m_keyArenaOptimize));


			m_hudMng		= hudMng;
			m_state			= state;

			HUD_Initialize();
		}

		#region  interface
		public override void		ActionEscape()
		{
			// box
			if(CampMgr.Instance != null)
			{
				// close event
				System.Type	sectionType		= CampMgr.Instance.CurSection.GetType();
				if(sectionType != typeof(Shop))
				{
					CampMgr.Instance.SetCloseAction(CampMgr.Instance.CloseArena);
					CampMgr.Instance.close.IsVisible	= true;
				}
			}
		}

		public override void		StateEnalbe()
		{
			ActionEscape();

			LinkEventControls();

			// If a room join is already in progress, the lobby panel is skipped and control goes
			// straight to ArenaConnecting.
			if(m_netConnector.isJoinRoom == true)
			{
				m_panel.IsVisible						= false;
				m_hudMng.SetState("ArenaConnecting");
			}
			else
			{
				m_panel.IsVisible						= true;
			}
		}
		
		public override void		StateDisable()
		{
			UnLinkEventControls();
		}
		
		public override void		UpdateProcessing()
		{
			// Redraws the reward timer from RemindSecond on every update and clears the shared
			// builder afterwards.
			m_labelArenaCoinsTime.Text	= Util.sb.AppendFormat(Util.LocalizedContentsString("ARENAREWARDTIMER")
				, Util.ConvertDetailCutTimeString(m_netConnector.RemindSecond)).ToString();
			Util.sb.Remove(0, Util.sb.Length);
		}
		
		public override void		Destroy()
		{
			HUD_Destroy();
		}
		#endregion

		private void				HUD_Initialize()
		{
			GameCore.IsArenaOptimize		= true;
			m_checkOptimize.IsChecked		= GameCore.IsArenaOptimize;

			if(CampMgr.Instance != null)
			{
				// The arena data request is sent only when a CampMgr exists. Without one, the coin
				// widgets stay hidden.
				WebController.Instance.RequestArenaData(OnReceiveArenaData);
			}
		}

		private void				HUD_Destroy()
		{
		}

		private void				LinkEventControls()
		{
			m_btFriendship.click_binding 		+= OnFriendShip;
			m_btDeathMatch.click_binding 		+= OnDeathMatch;
			m_btRank.click_binding 				+= OnRank;

			m_btCreate.click_binding 			+= OnCreateRoom;

			m_checkOptimize.CheckChanged		+= OnCheckOptimize;
		}

		private void				UnLinkEventControls()
		{
			m_btFriendship.click_binding 		-= OnFriendShip;
			m_btDeathMatch.click_binding 		-= OnDeathMatch;
			m_btRank.click_binding 				-= OnRank;

			m_btCreate.click_binding 			-= OnCreateRoom;

			m_checkOptimize.CheckChanged		-= OnCheckOptimize;
		}

		private void				OnReceiveArenaData(System.Object args)
		{
			Res_ArenaData packet				= args as Res_ArenaData;
			// A reply that is not a Res_ArenaData leaves every coin widget hidden.
			if(packet != null)
			{
				m_labelArenaCoins.IsVisible				= true;
				m_labelArenaCoinsTime.IsVisible			= true;
				m_sprArenaCoinsGauge.IsVisible			= true;

				int coin							= packet.remain_coin;
				m_netConnector.RemindSecond			= packet.remain_sec;

				int reward_per_day					= SystemDataMgr.Instance.ArenaMgr.Find(BMNet.MatchType.OneVsOne).RewardLimitPerDay;

				// coin
				m_labelArenaCoins.Text				= Util.sb.AppendFormat("{0} / {1}", coin, reward_per_day).ToString();
				Util.sb.Remove(0, Util.sb.Length);

				// time
				m_labelArenaCoinsTime.Text			= Util.sb.AppendFormat(Util.LocalizedContentsString("ARENAREWARDTIMER")
					, Util.ConvertDetailCutTimeString(m_netConnector.RemindSecond)).ToString();
				Util.sb.Remove(0, Util.sb.Length);

				// gauge
				m_sprArenaCoinsGauge.FillAmount		= ((float)coin / (float)reward_per_day);
			}
		}
		#region event
		private void			OnActionNone(object args)
		{
		}

		private void			OnNextScene(object args)
		{
		}

		private void			OnFriendShip(object args)
		{
			// The panel is hidden before switching state, so the lobby is not left visible under
			// the connecting view.
			m_netConnector.JoinRandomRoom(ArenaNetworkMgr.RoomType.Friendship);
			m_panel.IsVisible		= false;
			m_hudMng.SetState("ArenaConnecting");
		}

		private void			OnDeathMatch(object args)
		{
			m_netConnector.JoinRandomRoom(ArenaNetworkMgr.RoomType.Deathmatch);
			m_panel.IsVisible		= false;
			m_hudMng.SetState("ArenaConnecting");
		}

		private void			OnRank(object args)
		{
		}

		private void			OnCreateRoom(object args)
		{
			m_hudMng.SetState("ArenaCreateRoom");
		}

		private void			OnCheckOptimize(dfControl control, bool bChecked)
		{
			GameCore.IsArenaOptimize				= (!bChecked ? true : true);
			PlayerPrefs.SetInt(m_keyArenaOptimize, System.Convert.ToInt32(GameCore.IsArenaOptimize));
		}
		#endregion

		private void			EditorShowInfoArena()
		{
			if(m_labelInfoStatus.IsVisible == false)
			{
				m_labelInfoStatus.IsVisible	= true;
			}
			
			// Builds a four-line summary of Photon's player and room counts for the info label.
			string				str		= Util.AppendString("count of players : ", PhotonNetwork.countOfPlayers, "\n"
																, "count of players in room : ", PhotonNetwork.countOfPlayersInRooms, "\n"
																, "count of players on master : ", PhotonNetwork.countOfPlayersOnMaster, "\n"
																, "count of rooms : ", PhotonNetwork.countOfRooms, "\n"
																);
			m_labelInfoStatus.Text		= str;
		}
	}
}
