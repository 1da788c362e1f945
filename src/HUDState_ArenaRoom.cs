/*
 * Runs the arena waiting-room screen as one HUD state. It shows two teams of player slots, lets
 * the master client start a match, and lets the other players toggle ready, change slots or be
 * kicked. Shared room properties on ArenaNetworkMgr hold the state of the room, and each change
 * raises OnEventChangedRoomProperties. That handler rebuilds the slots and counts while no map id
 * is set, and starts the start countdown once one is. StateEnalbe links every button and network
 * handler and StateDisable unlinks them, so the two run in pairs. UpdateProcessing runs each
 * frame, ticking the invite cooldown and the countdown, which loads the quest and sends the player
 * into the game when it ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
    public class HUDState_ArenaRoom : HUDState
    {

#region Components
        /// <summary>
        /// Supplies the room type and the arena player list, raises the room events, and takes the
        /// map-id and slot-move requests.
        /// </summary>
        public ArenaConnector       m_netConnector;

        [Header("Controls")]
        public ArenaRoomChatViewer  m_chatViewer;
        public dfLabel              m_labelTitle;
        public ButtonDataBinding    m_btTempClose;
        public dfCheckbox           m_checkPrivate;

        public dfPanel              m_panelBlueHead;
        public dfPanel              m_panelRedHead;

        /// <summary>
        /// One button with two roles: it reads START for the master client and ready or cancel for
        /// the others, and OnReady branches the same way.
        /// </summary>
        public HUDState.StHUDButton m_btReady;
        public HUDState.StHUDButton m_btInvite;
        /// <summary>
        /// Its visibility is also the "countdown running" flag, read by the ready, invite,
        /// slot-move and countdown code.
        /// </summary>
        public dfLabel              m_labelReadyCount;

        /// <summary>
        /// Shown instead of the two head panels when GameCore.IsArenaOptimize is false.
        /// </summary>
        public dfTextureSprite      m_textureRenderCamera;


        // 나가기 확인창
        [Header("DialogCompulsoryLeaving")]
        public dfPanel              m_panelCompulsoryLeaving;
        /// <summary>
        /// Both dialog buttons end by closing the dialog; only the leaving button sends the kick
        /// first.
        /// </summary>
        public HUDState.StHUDButton m_btCompulsoryCancel;
        public HUDState.StHUDButton m_btCompulsoryLeaving;
#endregion
#region Properties
        [Space(10.0f)]
        [Header("Properties")]
        public float                m_timeInviteDelay;
        /// <summary>
        /// Countdown length in seconds; DisableReadyCounting also truncates it to seed
        /// m_nCounterNum.
        /// </summary>
        public float                m_timeReadyCount;
#endregion
#region Etc
        [Header("Spawner")]
        [Space(10.0f)]
        public DummySpawner[]       m_arSpawnL;
        public DummySpawner[]       m_arSpawnR;

        [Space(10.0f)]
        [Header("Sounds")]
        public string[]    m_sndCountor;
#endregion

        /// <summary>
        /// Indexed by the slotNum stored in each player's info, as InitPlayerLists does.
        /// </summary>
        public List<ArenaPlayerSlot>        m_listBlueSlots = new List<ArenaPlayerSlot>();
        public List<ArenaPlayerSlot>        m_listRedSlots  = new List<ArenaPlayerSlot>();

        /// <summary>
        /// Head sprites used only in optimize mode; FindPlayerHead hands them out in order to the
        /// occupied slots.
        /// </summary>
        public List<dfSprite>               m_listBlueHead  = new List<dfSprite>();
        public List<dfSprite>               m_listRedHead   = new List<dfSprite>();

        /// <summary>
        /// Seconds counted since the invite button was disabled; zero means no cooldown is running,
        /// and InitInviteControl enables the button only at zero.
        /// </summary>
        private float                       m_deltaTimeInvite;
        /// <summary>
        /// Recomputed in InitPlayerLists and checked by the start rule: blue count equals red count
        /// and every listed player is ready.
        /// </summary>
        private int                         m_blueCount;
        private int                         m_redCount;
        private int                         m_readyCount;
        private float                       m_deltaReadyCount;
        /// <summary>
        /// Next whole second that should play a countdown sound; it goes down by one after each
        /// sound.
        /// </summary>
        private int                         m_nCounterNum;
        /// <summary>
        /// Set once OnNextScene has sent the player to the game, which stops ReadyCountDown from
        /// running again.
        /// </summary>
        private bool                        m_bStart;

        /// <summary>
        /// Player picked in the kick dialog; RequestCompulsoryLeaving finds them by nickname.
        /// </summary>
        private ArenaNetworkMgr.ArenaPlayerInfo m_CompulsoryPlayer;
        /// <summary>
        /// Reused buffer filled for the player-info popup.
        /// </summary>
        private BMNet.OtherCharacterData    m_otherData = new BMNet.OtherCharacterData();
        /// <summary>
        /// Zero until the room property "mi" arrives; if it is still zero, OnNextScene picks a
        /// default id for the room type.
        /// </summary>
        private int                         m_nMapId;

        private void Awake()
        {
            m_stateName = "ArenaRoom";
        }
        /// <summary>
        /// The guard turns repeat calls into no-ops, so the manager and state index are stored only
        /// once.
        /// </summary>
        public override void Initialize(HudMng hudMng, int state)
        {
            if (m_bInitialize == true)
                return;

            m_bInitialize = true;
            m_hudMng = hudMng;
            m_state = state;

            HUD_Initialize();
        }

#region Public Functions

        /// <summary>
        /// With a CampMgr present, its close button and escape action lead to ExitRoom and the
        /// local temporary close button is hidden. Without one, the local button is the only way
        /// out. This is called again after the kick dialog closes, to give escape back to leaving
        /// the room.
        /// </summary>
        public override void ActionEscape()
        {
            if (CampMgr.Instance != null)
            {
                m_btTempClose.gameObject.SetActive(false);
                CampMgr.Instance.Escape = ExitRoom;
                CampMgr.Instance.SetCloseAction(ExitRoom);
                CampMgr.Instance.close.IsVisible = true;
            }
            else
                m_btTempClose.gameObject.SetActive(true);
        }
        /// <summary>
        /// Only the master client sees the checkbox, and checked means the room is not visible.
        /// Running this again after a disconnect lets a new master client pick the control up.
        /// </summary>
        private void InitCheckPrivateControl()
        {
            if (ArenaNetworkMgr.Instance.IsMasterClient() == true)
            {
                m_checkPrivate.IsVisible = true;

                // Inverted so the box shows "private"; OnCheckPrivate writes the inverse back.
                m_checkPrivate.IsChecked = ArenaNetworkMgr.Instance.IsVisableRoom() ? false : true;
            }
            else
                m_checkPrivate.IsVisible = false;
        }

        /// <summary>
        /// Resets the invite cooldown and any leftover countdown before the handlers are linked. A
        /// countdown from an earlier visit therefore cannot carry over into this one.
        /// </summary>
        public override void StateEnalbe()
        {
            ActionEscape();

            if (CampMgr.Instance != null && CampMgr.Instance.btShop != null)
                CampMgr.Instance.btShop.IsEnabled = false;

            m_chatViewer.OpenChatting();

            string titleName = m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Friendship ? "FRIENDSHIPMATCH" : "DEATHMATCH";
            m_labelTitle.Text = Util.LocalizedNameString(titleName);

            m_deltaTimeInvite = 0.0f;
            DisableReadyCounting();

            InitCheckPrivateControl();

            LinkEventControls();
        }
        /// <summary>
        /// Hides the main panel, which OnEventChangedRoomProperties shows again on the next
        /// property change, and releases the dummies and handlers that StateEnalbe set up.
        /// </summary>
        public override void StateDisable()
        {
            if (UserInformation.Instance != null)
            {
                UserInformation.Instance.Close();
            }

            if (CampMgr.Instance != null && CampMgr.Instance.btShop != null)
                CampMgr.Instance.btShop.IsEnabled = true;

            m_panel.IsVisible = false;
            m_chatViewer.CloseChatting();

            DestroySpawner();
            
            UnLinkEventControls();
        }
        /// <summary>
        /// Sends every spawner on both sides back, whether or not it had a dummy out.
        /// </summary>
        private void DestroySpawner()
        {
            for (int i = 0; i < m_arSpawnL.Length; i++)
                m_arSpawnL[i].Despawn();
            for (int i = 0; i < m_arSpawnR.Length; i++)
                m_arSpawnR[i].Despawn();
        }
        public override void UpdateProcessing()
        {
            // Wait Unable Time
            WaitingForInviteButtonDelay();

            ReadyCountDown();
        }
        /// <summary>
        /// Despawns the dummies and drops the popup buffer.
        /// </summary>
        public override void Destroy()
        {
            HUD_Destroy();
            
            DestroySpawner();

            m_otherData = null;
        }
#endregion

#region Private Functions
        private void HUD_Initialize()
        {}
        private void HUD_Destroy()
        {}

        /// <summary>
        /// Sets the ready button for the local role. For the master it shows START, enabled only
        /// when the start rule holds and no countdown is visible. Example: a deathmatch with 2 blue
        /// and 2 red players and all 4 ready enables it; with 3 ready it stays disabled. For other
        /// players it reads the local ready flag from the room properties.
        /// </summary>
        private void InitReadyControl()
        {
            if (ArenaNetworkMgr.Instance.IsMasterClient())
            {
                // Setting Text
                m_btReady.button.Text = Util.LocalizedNameString("START");

                bool bCanStart = true;
                // Friendship rooms have no size rule; other room types need more than two players.
                if (m_netConnector.ArenaRoomType != ArenaNetworkMgr.RoomType.Friendship)
                    bCanStart = m_netConnector.ListArenaPlayers.Count > 2;
                
                if (bCanStart && m_blueCount == m_redCount && m_readyCount == m_netConnector.ListArenaPlayers.Count)
                    m_btReady.button.IsEnabled = m_labelReadyCount.IsVisible ? false : true;
                else
                    m_btReady.button.IsEnabled = false;
            }
            else
            {
                // 내가 아닌 다른 사람이 준비 중 일 때는 상태 버튼을 누르지 못하도록 한다.
                m_btReady.button.IsEnabled = m_labelReadyCount.IsVisible ? false : true;

                bool bReady = false;
                object prop;
                if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out prop) &&
                    prop.GetType() != typeof(int))
                {
                    ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])prop) as ArenaNetworkMgr.ArenaPlayerInfo;
                    if (info != null)
                        bReady = info.bReady;
                }

                if (bReady)
                    m_btReady.button.Text = Util.LocalizedNameString("MATCHREADYCANCEL");
                else
                    m_btReady.button.Text = Util.LocalizedNameString("MATCHREADY");
            }
        }
        /// <summary>
        /// The invite button is only for the master. A running countdown disables it and clears the
        /// cooldown, so after a cancelled countdown it comes back enabled at once.
        /// </summary>
        private void InitInviteControl()
        {
            if (ArenaNetworkMgr.Instance.IsMasterClient())
            {
                m_btInvite.button.IsVisible = true;

                if (m_labelReadyCount.IsVisible)
                {
                    m_deltaTimeInvite = 0.0f;
                    m_btInvite.button.IsEnabled = false;
                }
                else
                    m_btInvite.button.IsEnabled = (m_deltaTimeInvite == 0.0f) ? true : false;
            }
            else
                m_btInvite.button.IsVisible = false;
        }

        /// <summary>
        /// Each subscription here has its match in UnLinkEventControls. Keeping the two lists
        /// paired stops a handler being added a second time when the state is entered again.
        /// </summary>
        private void LinkEventControls()
        {
            m_btTempClose.click_binding     += OnExitRoom;
            m_checkPrivate.CheckChanged     += OnCheckPrivate;
            m_btReady.bind.click_binding    += OnReady;
            m_btInvite.bind.click_binding   += OnInvite;
            m_btCompulsoryLeaving.bind.click_binding += OnCompulsoryLeaving;
            m_btCompulsoryCancel.bind.click_binding += OnCompulsoryCancel;

            m_netConnector.EventCustomRoomPropertiesChanged += OnEventChangedRoomProperties;
            m_netConnector.EventLeftRoom                    += OnEventLeftRoom;
            m_netConnector.EventPlayerDisconnected          += OnPlayerDisconnected;
            // Slot buttons pass their slot as the argument; the handlers cast it to
            // ArenaPlayerSlot.
            for (int i = 0; i < m_listBlueSlots.Count; i++)
            {
                m_listBlueSlots[i].buttonMove.click_binding                 += OnMoveTeam;
                m_listBlueSlots[i].buttonCompulsoryLeaving.bind.click_binding += OnOpenDialogCompulsoryLeaving;
                m_listBlueSlots[i].buttonInfo.bind.click_binding            += OnPlayerInfo;
            }
            for (int i = 0; i < m_listRedSlots.Count; i++)
            {
                m_listRedSlots[i].buttonMove.click_binding                  += OnMoveTeam;
                m_listRedSlots[i].buttonCompulsoryLeaving.bind.click_binding += OnOpenDialogCompulsoryLeaving;
                m_listRedSlots[i].buttonInfo.bind.click_binding             += OnPlayerInfo;
            }
        }
        private void UnLinkEventControls()
        {
            m_btTempClose.click_binding     -= OnExitRoom;
            m_checkPrivate.CheckChanged     -= OnCheckPrivate;
            m_btReady.bind.click_binding    -= OnReady;
            m_btInvite.bind.click_binding   -= OnInvite;
            m_btCompulsoryLeaving.bind.click_binding -= OnCompulsoryLeaving;
            m_btCompulsoryCancel.bind.click_binding -= OnCompulsoryCancel;

            m_netConnector.EventCustomRoomPropertiesChanged -= OnEventChangedRoomProperties;
            m_netConnector.EventLeftRoom                    -= OnEventLeftRoom;
            m_netConnector.EventPlayerDisconnected          -= OnPlayerDisconnected;
            for (int i = 0; i < m_listBlueSlots.Count; i++)        
            {
                m_listBlueSlots[i].buttonMove.click_binding     -= OnMoveTeam;
                m_listBlueSlots[i].buttonCompulsoryLeaving.bind.click_binding -= OnOpenDialogCompulsoryLeaving;
                m_listBlueSlots[i].buttonInfo.bind.click_binding-= OnPlayerInfo;
            }
            for (int i = 0; i < m_listRedSlots.Count; i++)
            {
                m_listRedSlots[i].buttonMove.click_binding      -= OnMoveTeam;
                m_listRedSlots[i].buttonCompulsoryLeaving.bind.click_binding -= OnOpenDialogCompulsoryLeaving;
                m_listRedSlots[i].buttonInfo.bind.click_binding -= OnPlayerInfo;
            }
        }

        /// <summary>
        /// A deathmatch room of 4 players gives the small match type and one of 6 gives the large
        /// type; any other count leaves matchType as it was. The player count is stored in every
        /// case.
        /// </summary>
        private void SetMatchType()
        {
            if (m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Friendship)
                ArenaNetworkMgr.Instance.matchType = BMNet.MatchType.Arena_Friend;
            else if (m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Deathmatch)
            {
                if (ArenaNetworkMgr.Instance.GetRoomPlayerCount() == 4)
                    ArenaNetworkMgr.Instance.matchType = BMNet.MatchType.Arena_Death_Small;
                else if (ArenaNetworkMgr.Instance.GetRoomPlayerCount() == 6)
                    ArenaNetworkMgr.Instance.matchType = BMNet.MatchType.Arena_Death_Large;
            }

            ArenaNetworkMgr.Instance.matchPlayerCount = ArenaNetworkMgr.Instance.GetRoomPlayerCount();
        }

        private void OnActionNone(object args)
        {
            
        }
        /// <summary>
        /// Loads the quest for the map id, stops the room's chat connection, stores the match type
        /// and moves to the game. The branches differ only in the default map id used when no "mi"
        /// property has been received. For example, a Deathmatch room with m_nMapId still 0 looks
        /// up quest (250003, 1). A null lookup leaves GameMgr.QuestData as it was.
        /// </summary>
        private void OnNextScene(object args)
        {
            if (m_nMapId != 0)
            {
                SDataQuest data = SystemDataMgr.Instance.QuestMgr.Find(m_nMapId, 1);

                if (data != null)
                    GameMgr.QuestData = data;

                // 채팅 연결 종료
                m_netConnector.DontConnect = true;

                SetMatchType();
				
                if (CampMgr.Instance != null)
                    CampMgr.Instance.GoToGame();

                // Marks the start so ReadyCountDown stops running on later frames.
                m_bStart = true;
            }
            else
            {
                // 스테이지 아이디 , 맵 아이디 , 퀘스트의 아이디가 필요하다.
                if ( m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Friendship )
                    m_nMapId = 250000;
                else if ( m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Deathmatch )
                    m_nMapId = 250003;

                SDataQuest data = SystemDataMgr.Instance.QuestMgr.Find(m_nMapId, 1);
                
                if (data != null)
                    GameMgr.QuestData = data;

                // 채팅 연결 종료
                m_netConnector.DontConnect = true;

                SetMatchType();
                
                if (CampMgr.Instance != null)
                    CampMgr.Instance.GoToGame();

                m_bStart = true;
            }
        }
        private void OnExitRoom(object args)
        {
            ExitRoom();
        }
        /// <summary>
        /// Switches the HUD away before leaving; OnEventLeftRoom switches to the same state when
        /// the leave event comes back.
        /// </summary>
        private void ExitRoom()
        {
            m_hudMng.SetState("ArenaConnecting");

            m_netConnector.LeaveRoom();
        }
        /// <summary>
        /// The checkbox means private, so the room's visibility is set to its opposite.
        /// </summary>
        private void OnCheckPrivate(dfControl control, bool bChecked)
        {
            ArenaNetworkMgr.Instance.SetVisableRoom(!bChecked);
        }

        /// <summary>
        /// Central refresh for every room change. A present "mi" key means the master has published
        /// a map id through OnReady, so each client starts its own countdown. Without it, any
        /// countdown is cleared and the slots are rebuilt. The slots are not rebuilt while "mi" is
        /// present, so the start rule keeps using the counts from the last rebuild.
        /// </summary>
        private void OnEventChangedRoomProperties(object args)
        {
            if (!m_panel.IsVisible)
                m_panel.IsVisible = true;

            object mapId;
            if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue("mi", out mapId))
            {
                m_nMapId = (int)mapId;
                EnableReadyCounting();
            }
            else
            {
                DisableReadyCounting();
                InitPlayerLists();
            }

            // Runs after the countdown label has been set, since both controls read its
            // visibility.
            InitReadyControl();
            InitInviteControl();
        }

        private void OnEventLeftRoom(object args)
        {
            m_hudMng.SetState("ArenaConnecting");
        }
        private void OnPlayerDisconnected(object args)
        {
            InitCheckPrivateControl();
        }

        /// <summary>
        /// The master client starts the match by publishing a map id when the start rule holds. The
        /// property change this makes drives the countdown on every client through
        /// OnEventChangedRoomProperties. Other clients flip the ready flag in their own serialized
        /// info and write it back under their key, which triggers the same refresh.
        /// </summary>
        private void OnReady(object args)
        {
            if (ArenaNetworkMgr.Instance.IsMasterClient())
            {
                bool bCanStart = true;
                if (m_netConnector.ArenaRoomType != ArenaNetworkMgr.RoomType.Friendship)
                    bCanStart = m_netConnector.ListArenaPlayers.Count > 2;
                
                if (bCanStart && m_blueCount == m_redCount && m_readyCount == m_netConnector.ListArenaPlayers.Count)
                {
					// 맵 아아디
					int mapId = 0;
					if (m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Friendship)
						mapId = Util.GetFriendlyMatchIndex();
					else if (m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Deathmatch)
						mapId = Util.GetDeathMatchIndex();
					m_netConnector.SetMapId(mapId);
                }
            }
            else
            {
                object playerInfo;
                if (ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out playerInfo) &&
                    playerInfo.GetType() != typeof(int))
                {
                    ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])playerInfo) as ArenaNetworkMgr.ArenaPlayerInfo;
                    info.bReady = !info.bReady;

                    ArenaNetworkMgr.Instance.ChangeRoomProperty(ArenaNetworkMgr.Instance.myPlayerKey, Util.ObjectToByteArray(info));
                }
            }
        }        
        private void OnInvite(object args)
        {
            // The message is the server address and room name joined with '|', and the player's
            // level goes as the second argument.
            string messageKey = m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Friendship ? "ARENAINVITE" : "DEATHMATCHINVITE";
            string message    = string.Format("{0}|{1}", ArenaNetworkMgr.Instance.GetServerUrl(), ArenaNetworkMgr.Instance.GetRoomName());
            ChatChannel publicChat = ChatMgr.GetChatChannel(ChatMgr.ChannelType.Public);
            publicChat.SendCustomMessage(messageKey, Player.Instance.Level.ToString(), message);
            // The public channel always gets the invite; the guild channel gets it only when one
            // exists.
            ChatChannel guildChat = ChatMgr.GetChatChannel(ChatMgr.ChannelType.Guild);
            if( guildChat != null )
                guildChat.SendCustomMessage(messageKey, Player.Instance.Level.ToString(), message);    

            // WaitingForInviteButtonDelay enables the button again after m_timeInviteDelay
            // seconds.
            m_btInvite.button.IsEnabled = false;
        }
        /// <summary>
        /// Remembers the slot's player and opens the kick dialog. While the dialog is open, escape
        /// and the close button only close the dialog instead of leaving the room.
        /// </summary>
        private void OnOpenDialogCompulsoryLeaving(object args)
        {
            ArenaPlayerSlot slot = args as ArenaPlayerSlot;
            if (slot != null)
            {
                m_CompulsoryPlayer = slot.m_player;

                m_panelCompulsoryLeaving.IsVisible = true;

                if (CampMgr.Instance != null)
                {
                    CampMgr.Instance.Escape = CloseCompulsoryLeavingDialog;
                    CampMgr.Instance.SetCloseAction(CloseCompulsoryLeavingDialog);
                    CampMgr.Instance.close.IsVisible = true;
                }
            }
        }
        private void OnCompulsoryLeaving(object args)
        {
            RequestCompulsoryLeaving();
            CloseCompulsoryLeavingDialog();
        }
        private void OnCompulsoryCancel(object args)
        {
            CloseCompulsoryLeavingDialog();
        }

        /// <summary>
        /// Compares names rather than ids. Every non-master player whose nickname equals the stored
        /// name is disconnected, and the master client is never touched.
        /// </summary>
        private void RequestCompulsoryLeaving()
        {
            if (m_CompulsoryPlayer == null)
                return;

            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                // 마스터클라이언트는 강퇴 불가
                if (PhotonNetwork.playerList[i].IsMasterClient == false &&
                    PhotonNetwork.playerList[i].NickName == m_CompulsoryPlayer.name)
                {
                    // 강퇴시킨다.
                    ArenaNetworkMgr.Instance.CloseConnection(PhotonNetwork.playerList[i]);

                }
            }
        }
        /// <summary>
        /// Hides the dialog and gives escape back to leaving the room.
        /// </summary>
        private void CloseCompulsoryLeavingDialog()
        {            
            if (m_panelCompulsoryLeaving == null)
                return;
            
            m_panelCompulsoryLeaving.IsVisible = false;

            ActionEscape();
        }

        /// <summary>
        /// Moves the local player to the clicked slot, but not while a countdown is visible. A
        /// click on the player's own team and slot does nothing.
        /// </summary>
        private void OnMoveTeam(object args)
        {
            if (m_labelReadyCount.IsVisible)
                return;

            ArenaPlayerSlot slot = args as ArenaPlayerSlot;
            object playerInfo;
            if (slot != null &&
                ArenaNetworkMgr.Instance.GetRoomProperties().TryGetValue(ArenaNetworkMgr.Instance.myPlayerKey, out playerInfo) &&
                playerInfo.GetType() != typeof(int))
            {
                ArenaNetworkMgr.ArenaPlayerInfo info = Util.ByteArrayToObject((byte[])playerInfo) as ArenaNetworkMgr.ArenaPlayerInfo;
                // 팀이 다를 때만 체크.
                if (info != null && (info.teamType != slot.m_typeTeam || info.slotNum != slot.m_slotNum))
                {
                    // Slot keys swap places: the clicked slot's key becomes the local player's
                    // key, and the old key goes into fromPlayerKey. MoveTeamProperties gets both
                    // keys and the updated info.
                    string previousName = slot.m_keySlot;

                    ArenaNetworkMgr.Instance.fromTeam               = info.teamType;
                    info.teamType                                   = slot.m_typeTeam;
                    info.slotNum                                    = slot.m_slotNum;
                    // A move clears the ready flag for ordinary players, while the master client
                    // stays marked ready.
                    info.bReady                                     = ArenaNetworkMgr.Instance.IsMasterClient() ? true : false;
                    ArenaNetworkMgr.Instance.fromPlayerKey          = ArenaNetworkMgr.Instance.myPlayerKey;
                    ArenaNetworkMgr.Instance.myPlayerKey            = previousName;
                    ArenaNetworkMgr.Instance.myInfo                 = info;

                    m_netConnector.MoveTeamProperties(ArenaNetworkMgr.Instance.fromPlayerKey, previousName, Util.ObjectToByteArray(info));
                }
            }
        }
        /// <summary>
        /// Fills the shared popup buffer from the slot's player data and opens the user-information
        /// popup. The check on slot uses the type's own bool conversion.
        /// </summary>
        private void OnPlayerInfo(object args)
        {
            ArenaPlayerSlot slot = args as ArenaPlayerSlot;
            if( slot && slot.m_player != null && CampMgr.Instance != null )
            {
                m_otherData.character_name  = slot.m_player.name;
                m_otherData.character_sn    = slot.m_player.id;
                m_otherData.character_exp   = slot.m_player.exp;
                m_otherData.wear_item       = slot.m_player.listEquipped;
                m_otherData.guild_name      = slot.m_player.guildName;
                m_otherData.guild_emblem    = Util.GetGuildEmblem(slot.m_player.guildFlag);
                UserInformation.Instance.Init(m_otherData, null);
            }
        }
        /// <summary>
        /// Empties every slot first, then places each listed player by team and slotNum and counts
        /// players and ready flags. Friendship rooms show only slot 0 per team. Example: a ready
        /// blue player in slot 1 and an unready red player in slot 0 give blue 1, red 1, ready 1.
        /// Players on neither team are left out of all counts.
        /// </summary>
        private void InitPlayerLists()
        {
            m_blueCount = 0;
            m_redCount  = 0;
            m_readyCount= 0;

            for (int i = 0; i < m_listBlueSlots.Count; i++)
            {
                m_listBlueSlots[i].Init(null, TeamType.Blue, i);

                // Slots after the first are hidden in friendship rooms, leaving one slot per side.
                if (m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Friendship && i > 0)
                    m_listBlueSlots[i].DisableView();
            }

            for (int i = 0; i < m_listRedSlots.Count; i++)
            {
                m_listRedSlots[i].Init(null, TeamType.Red, i);

                if (m_netConnector.ArenaRoomType == ArenaNetworkMgr.RoomType.Friendship && i > 0)
                    m_listRedSlots[i].DisableView();
            }

            for (int i = 0; i < m_netConnector.ListArenaPlayers.Count; i++)
            {
                if (m_netConnector.ListArenaPlayers[i].teamType == TeamType.Blue)
                {
                    m_blueCount++;
                    if (m_netConnector.ListArenaPlayers[i].bReady) m_readyCount++;

                    int slotNum = m_netConnector.ListArenaPlayers[i].slotNum;
                    // slotNum indexes the slot list directly, so it has to be below the team's
                    // slot count.
                    m_listBlueSlots[slotNum].Init(m_netConnector.ListArenaPlayers[i], TeamType.Blue, slotNum);
                }
                else if (m_netConnector.ListArenaPlayers[i].teamType == TeamType.Red)
                {
                    m_redCount++;
                    if (m_netConnector.ListArenaPlayers[i].bReady) m_readyCount++;

                    int slotNum = m_netConnector.ListArenaPlayers[i].slotNum;
                    m_listRedSlots[slotNum].Init(m_netConnector.ListArenaPlayers[i], TeamType.Red, slotNum);
                }
            }

            // 초상화 or 미니 캐릭터 배치
            InitOptimizedCharacter();
        }

        /// <summary>
        /// Hands out head sprites in order to occupied slots: heads[list.Count] is the next unused
        /// sprite. Slots 0 and 2 occupied thus use heads[0] and heads[1]. The name label is taken
        /// from the sprite's first child.
        /// </summary>
        private void FindPlayerHead(List<dfSprite> list, List<dfSprite> heads, List<ArenaPlayerSlot> slots)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].IsEmpty() == false)
                {
                    dfSprite sprite = heads[list.Count];
                    dfLabel label = sprite.transform.GetChild(0).GetComponent<dfLabel>();

                    if (label != null && slots[i].m_player != null)
                    {
                        label.Text = slots[i].m_player.name;
                    }

                    if (sprite != null && slots[i].m_player != null && slots[i].m_player.listEquipped != null)
                    {
                        // 머리 장비를 찾아 상태창 머리를 변경한다.
                        List<BMNet.InventoryData> _list = slots[i].m_player.listEquipped;
                        int itemIndex = 0;
                        

                        // The last equipped entry with type 100 wins; if none is found, the index
                        // stays 0 and the sprite keeps its current icon.
                        for (int itemCount = 0; itemCount < _list.Count; itemCount++)
                        {
                            if (_list[itemCount].item_type == 100)
                                itemIndex = _list[itemCount].item_index;
                        }

                        if (itemIndex != 0)
                            sprite.SpriteName = SystemDataMgr.Instance.ItemMgr.Find(itemIndex).IconName;
                    }

                    list.Add(sprite);
                }
            }
        }
        /// <summary>
        /// Centres the heads in the panel, placing them alternately right and left, with offsets
        /// scaled by 0.8 so they overlap. Panel width 200 and sprite width 40 give halfX 80. Two
        /// heads land at 96 and 64, and a third and fourth at 128 and 32. Three heads land at 80,
        /// 48 and 112.
        /// </summary>
        private void SortPlayerHead(dfPanel panel, List<dfSprite> list)
        {
            int nDirection = 1;

            for (int i = 0; i < list.Count; i++)
            {
                list[i].IsVisible = true;

                int halfX = (int)((panel.Width / 2) - (list[i].Width / 2));

                // 짝수일 때
                if ((list.Count % 2) == 0)
                {
                    // The offset is truncated to int before the 0.8 scale is applied.
                    int caculate = (int)(nDirection * ((list[i].Width / 2) + (list[i].Width * (i / 2))));
                    nDirection *= -1;

                    list[i].RelativePosition = new Vector3(halfX + (caculate * 0.8f), list[i].RelativePosition.y, list[i].RelativePosition.z);

                }
                // 홀수일 때
                else
                {
                    int caculate = (i == 0) ? 0 : (int)(nDirection * (list[i].Width * ((i + 1) / 2)));
                    nDirection *= -1;

                    list[i].RelativePosition = new Vector3(halfX + (caculate * 0.8f), list[i].RelativePosition.y, list[i].RelativePosition.z);
                }
            }
        }

        /// <summary>
        /// Optimize mode shows packed head sprites with names and head icons. The other mode shows
        /// the render-camera texture and spawns a dressed dummy for each occupied slot while
        /// despawning the rest. All heads are hidden first so that heads from earlier layouts do
        /// not stay on screen.
        /// </summary>
        private void InitOptimizedCharacter()
        {
            if (GameCore.IsArenaOptimize == true)
            {
                m_panelBlueHead.IsVisible = true;
                m_panelRedHead.IsVisible = true;
                m_textureRenderCamera.IsVisible = false;


                for (int i = 0; i < m_listBlueHead.Count; i++)
                    m_listBlueHead[i].IsVisible = false;

                for (int i = 0; i < m_listRedHead.Count; i++)
                    m_listRedHead[i].IsVisible = false;


                List<dfSprite> activeBlueHeadList = new List<dfSprite>();
                List<dfSprite> activeRedHeadList = new List<dfSprite>();

                FindPlayerHead(activeBlueHeadList, m_listBlueHead, m_listBlueSlots);
                FindPlayerHead(activeRedHeadList, m_listRedHead, m_listRedSlots);

                SortPlayerHead(m_panelBlueHead, activeBlueHeadList);
                SortPlayerHead(m_panelRedHead, activeRedHeadList);


                activeBlueHeadList.Clear();
                activeRedHeadList.Clear();

                activeBlueHeadList = null;
                activeRedHeadList = null;
            }
            else
            {
                m_panelBlueHead.IsVisible = false;
                m_panelRedHead.IsVisible = false;
                m_textureRenderCamera.IsVisible = true;
                // Forces the render texture square to its width.
                m_textureRenderCamera.Height = m_textureRenderCamera.Width;


                for (int i = 0; i < m_listBlueSlots.Count; i++)
                {
                    // The spawner is chosen by the slot's own m_slotNum rather than by the loop
                    // index.
                    int slotNum = m_listBlueSlots[i].m_slotNum;

                    if (m_listBlueSlots[i].IsEmpty() == false)
                    {
                        m_arSpawnL[slotNum].SetItems(FindEquippedItemOfPlayer(m_listBlueSlots[i].m_player));
                        GameObject dummy = m_arSpawnL[slotNum].Spawn();
                        CampMgr.Instance.SetPlayerMaterial(dummy);
                    }
                    else
                        m_arSpawnL[slotNum].Despawn();
                }

                for (int i = 0; i < m_listRedSlots.Count; i++)
                {
                    int slotNum = m_listRedSlots[i].m_slotNum;

                    if (m_listRedSlots[i].IsEmpty() == false)
                    {
                        m_arSpawnR[slotNum].SetItems(FindEquippedItemOfPlayer(m_listRedSlots[i].m_player));
                        GameObject dummy = m_arSpawnR[slotNum].Spawn();
                        CampMgr.Instance.SetPlayerMaterial(dummy);
                    }
                    else
                        m_arSpawnR[slotNum].Despawn();
                }
            }
        }
        /// <summary>
        /// Looks up each equipped item's index and skips ids the item table does not return;
        /// player.listEquipped has to be non-null.
        /// </summary>
        private List<SDataItem> FindEquippedItemOfPlayer(ArenaNetworkMgr.ArenaPlayerInfo player)
        {
            List<SDataItem> listItem = new List<SDataItem>();

            for (int i = 0; i < player.listEquipped.Count; i++)
            {
                SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(player.listEquipped[i].item_index);

                if (data != null)
                    listItem.Add(data);
            }

            return listItem;
        }
#endregion

        /// <summary>
        /// Counts only while the button is disabled and no countdown is visible. With a delay of 30
        /// at 60 frames per second, it enables the button after about 1800 frames.
        /// </summary>
        private void WaitingForInviteButtonDelay()
        {
            if (!m_btInvite.button.IsEnabled && !m_labelReadyCount.IsVisible)
            {
                m_deltaTimeInvite += Time.deltaTime;
                if (m_deltaTimeInvite >= m_timeInviteDelay)
                {
                    m_deltaTimeInvite = 0.0f;
                    m_btInvite.button.IsEnabled = true;
                }
            }
        }
        /// <summary>
        /// Shows the remaining seconds, truncated, and plays a sound each time the value reaches
        /// m_nCounterNum. With 5 seconds, 5 plays at the start, then 4 after the first frame, and 0
        /// plays the final sound. If the start rule stops holding, for example because a player
        /// unreadies, the countdown is cancelled and the ready button is refreshed.
        /// </summary>
        private void ReadyCountDown()
        {
            if (m_labelReadyCount.IsVisible && m_bStart == false)
            {
                int value = (int)(m_timeReadyCount - m_deltaReadyCount);
                m_labelReadyCount.Text = value.ToString();

                if (value == m_nCounterNum)
                {
                    if (value != 0)
                        AudioController.Play(m_sndCountor[0]);
                    else
                        AudioController.Play(m_sndCountor[1]);

                    m_nCounterNum--;
                }

                bool bCanStart = true;
                if (m_netConnector.ArenaRoomType != ArenaNetworkMgr.RoomType.Friendship)
                    bCanStart = m_netConnector.ListArenaPlayers.Count > 2;

                if (!bCanStart || m_blueCount != m_redCount || m_readyCount != m_netConnector.ListArenaPlayers.Count)
                {
                    DisableReadyCounting();
                    InitReadyControl();
                }

                m_deltaReadyCount += Time.deltaTime;
                if (m_deltaReadyCount >= m_timeReadyCount)
                {
                    // After leaving, the label is shown again and the timer pinned at the full
                    // time. The visible label keeps the ready, invite and move controls blocked,
                    // and m_bStart stops later frames from entering this block.
                    OnNextScene(null);

                    // 초기화
                    DisableReadyCounting();
                    m_labelReadyCount.IsVisible = true;
                    m_deltaReadyCount = m_timeReadyCount;
                }
            }
        }
        /// <summary>
        /// Shows the countdown and disables the kick buttons. The timer is not reset here, so a
        /// repeated "mi" change lets a running countdown continue.
        /// </summary>
        private void EnableReadyCounting()
        {
            m_labelReadyCount.IsVisible = true;

            for (int i = 0; i < m_listBlueSlots.Count; i++)
            {
                m_listBlueSlots[i].buttonCompulsoryLeaving.button.IsEnabled = false;
            }
            for (int i = 0; i < m_listRedSlots.Count; i++)
            {
                m_listRedSlots[i].buttonCompulsoryLeaving.button.IsEnabled = false;
            }
        }
        /// <summary>
        /// Resets the timer and the sound counter, hides the label and enables the kick buttons
        /// again. A length of 5.5 seconds seeds the counter with 5.
        /// </summary>
        private void DisableReadyCounting()
        {
            m_deltaReadyCount = 0.0f;
            m_nCounterNum = (int)m_timeReadyCount;

            m_labelReadyCount.IsVisible = false;

            for (int i = 0; i < m_listBlueSlots.Count; i++)
            {
                m_listBlueSlots[i].buttonCompulsoryLeaving.button.IsEnabled = true;
            }
            for (int i = 0; i < m_listRedSlots.Count; i++)
            {
                m_listRedSlots[i].buttonCompulsoryLeaving.button.IsEnabled = true;
            }
        }
    }
}
