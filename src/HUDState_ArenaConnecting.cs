using UnityEngine;

namespace Ire
{
	/// <summary>
	/// HUD state shown while connecting to the arena. It shows live Photon status, or an error code
	/// on failure, and routes to the next state from ArenaConnector events. StateEnalbe subscribes
	/// to those events and StateDisable unsubscribes, so events only reach this state while it is
	/// active. A pending invitation is honoured on reaching the lobby. Otherwise a joined lobby
	/// leads to ArenaLobby and a joined room leads to ArenaRoom.
	/// </summary>
	public class HUDState_ArenaConnecting : HUDState
	{
		/////////////////////////////////////////////////////////////////////////
		// member
		public ArenaConnector		m_netConnector;

		public dfPanel				panelConnect;
		public dfLabel				labelConnect;
		public dfLabel				labelStatus;
		public dfLabel				labelDescription;

		private bool				bError				= false;


		#region UNITY event
		private void				Awake()
		{
			m_stateName				= "ArenaConnecting";
		}
		#endregion

		public override void		Initialize(HudMng hudMng, int state)
		{
			if(m_bInitialize == true)
				return;

			m_bInitialize		= true;

			m_hudMng		= hudMng;
			m_state			= state;

			HUD_Initialize();
		}

		#region  public interface
		/// <summary>
		/// Outside the Shop section, sets CloseArena as both the escape and close action and shows
		/// the close button. It reads CurSection without a null check.
		/// </summary>
		public override void		ActionEscape()
		{
			// box
			if(CampMgr.Instance != null)
			{
				// close event
				System.Type	sectionType		= CampMgr.Instance.CurSection.GetType();
				if(sectionType != typeof(Shop))
				{
					CampMgr.Instance.Escape = CampMgr.Instance.CloseArena;
					
					CampMgr.Instance.SetCloseAction(CampMgr.Instance.CloseArena);
					CampMgr.Instance.close.IsVisible	= true;
				}
			}
		}

		public override void		StateEnalbe()
		{
			ActionEscape();
			
			// The shop button stays disabled while this state is shown and is re-enabled in
			// StateDisable and Destroy.
			if(CampMgr.Instance != null && CampMgr.Instance.btShop != null)
				CampMgr.Instance.btShop.IsEnabled		= false;
			
			m_panel.IsVisible		= true;
			
			LinkEventControls();
		}
		
		public override void		StateDisable()
		{
			if(CampMgr.Instance != null && CampMgr.Instance.btShop != null)
				CampMgr.Instance.btShop.IsEnabled		= true;
			
			m_panel.IsVisible		= false;
			
			// Clearing the error lets the next activation show live status again.
			bError					= false;

			UnLinkEventControls();
		}
		
		public override void		UpdateProcessing()
		{
			ProcessCheckNetwork();
		}
		
		public override void		Destroy()
		{
			if(CampMgr.Instance != null && CampMgr.Instance.btShop != null)
				CampMgr.Instance.btShop.IsEnabled					= true;
			
			HUD_Destroy();
		}
		#endregion

		private void				HUD_Initialize()
		{
		}

		private void				HUD_Destroy()
		{
		}

		private void				LinkEventControls()
		{
			m_netConnector.EventConnectionFail			+= OnEventConnectionFail;
			m_netConnector.EventFailedToConnect			+= OnEventFailedToConnect;
			m_netConnector.EventJoinedLobby				+= OnEventJoinedLobby;
			m_netConnector.EventJoinedRoom				+= OnEventJoinedRoom;
			m_netConnector.EventLeftRoom				+= OnEventLeftRoom;
			m_netConnector.EventJoinRoomFailed			+= OnEventJoinRoomFailed;
			m_netConnector.EventRandomJoinFailed		+= OnEventRandomJoinFailed;
		}

		private void				UnLinkEventControls()
		{
			m_netConnector.EventConnectionFail			-= OnEventConnectionFail;
			m_netConnector.EventFailedToConnect			-= OnEventFailedToConnect;
			m_netConnector.EventJoinedLobby				-= OnEventJoinedLobby;
			m_netConnector.EventJoinedRoom				-= OnEventJoinedRoom;
			m_netConnector.EventLeftRoom				-= OnEventLeftRoom;
			m_netConnector.EventJoinRoomFailed			-= OnEventJoinRoomFailed;
			m_netConnector.EventRandomJoinFailed		-= OnEventRandomJoinFailed;
		}

		#region event
		private void				OnActionNone(object args)
		{
		}

		private void				OnNextScene(object args)
		{
		}

		private void				OnEventConnectionFail(object args)
		{
			// The event argument must be a boxed int error code, or the cast throws.
			int err		= (int)args;
			SetErrorStatus(err);
		}

		private void				OnEventFailedToConnect(object args)
		{
			int err		= (int)args;
			SetErrorStatus(err);
		}

		private void				ProcessCheckNetwork()
		{
			if(bError == false)
			{
				if(labelConnect.IsVisible == false)
				{
					labelConnect.IsVisible		= true;
				}
				if(labelStatus.IsVisible == false)
				{
					labelStatus.IsVisible		= true;
				}
				
				labelStatus.Text		= Util.AppendString("Status: ", PhotonNetwork.connectionStateDetailed);
			}
		}
		#endregion


		public void					SetErrorStatus(int error)
		{
			bError							= true;

			labelConnect.IsVisible			= false;
			labelStatus.Text				= string.Format("CODE : {0}", error);
			labelDescription.Text			= Util.LocalizedContentsString("CANNOTPLAYARENANOW");
		}

		private string				GetConnectingDots()
		{
			string dots						= string.Empty;
			
			for(int i = Mathf.FloorToInt(Time.timeSinceLevelLoad * 3.0f % 4.0f); i > 0; --i)
			{
				dots						+= " .";
			}
			
			return dots;
		}


		private void				OnEventJoinedLobby(object args)
		{
			// The invited room name is cleared right after joining it, so a later lobby entry goes
			// to ArenaLobby instead of joining that room again.
			if(string.IsNullOrEmpty(ArenaNetworkMgr.Instance.GetInvitedRoomName()) == false)
			{
				ArenaNetworkMgr.Instance.JoinRoom(ArenaNetworkMgr.Instance.GetInvitedRoomName());
				ArenaNetworkMgr.Instance.SetInvitedRoomName(string.Empty);
			}
			else
			{
				m_hudMng.SetState("ArenaLobby");
			}
		}

		private void				OnEventJoinedRoom(object args)
		{
			m_hudMng.SetState("ArenaRoom");
		}

		private void				OnEventLeftRoom(object args)
		{
		}

		private void				OnEventJoinRoomFailed(object args)
		{
			// The invitation is always dropped on failure. The return to the lobby and the toast
			// happen only when ArenaRoomType is 0.
			ArenaNetworkMgr.Instance.SetInvitedRoomName(string.Empty);
			if(m_netConnector.ArenaRoomType == 0)
			{
				m_hudMng.SetState("ArenaLobby");
				
				// show failed toast
				if(CampMgr.Instance != null)
					CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANNOTENTERTHISROOM"));
			}
		}

		private void				OnEventRandomJoinFailed(object args)
		{
		}
	}
}
