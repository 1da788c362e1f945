/*
 * Runs a two-team networked match over Photon on top of GameMgr: it connects, reads the arena's
 * ping range, spawns the local player, and then uses player properties and RPCs so that every
 * client starts at the same moment. Each client sets a load-done player property when it finishes
 * loading. The master client watches property changes and, once every player is loaded, sends each
 * player a spawn RPC with a slot and a team. Each client then places itself and tells the others
 * to spawn a remote copy, and each spawn adds an entry to matchPlayers. When matchPlayers matches
 * the room count, the master broadcasts a start time. Disconnects, ping reports and exit to the
 * camp scene are handled by the same shared dictionary and process state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    public class NetMatchMgr : GameMgr
    {
        /// <summary>
        /// Both arrays are indexed by the slot number passed to the spawn RPCs, and the same slot
        /// can appear on both teams.
        /// </summary>
        public NetPlayerSpawner[] blueTeamSpawners;
        public NetPlayerSpawner[] redTeamSpawners;

        /// <summary>
        /// Both ends must be set for EndPlayerDie to move the camera along this line and clear the
        /// HUD; otherwise that step is skipped.
        /// </summary>
        public Transform lineCamera_Start;
        public Transform lineCamera_End;

        /// <summary>
        /// Reset to false in StartQuest and read when a player disconnects; while it is true, no
        /// match-stop popup is raised.
        /// </summary>
        protected bool matchEnd = false;

        /// <summary>
        /// Becomes non-null once RPC_SpawnLocalPlayer has placed this client. CheckIfAllLoadDone
        /// uses it to avoid sending spawn commands twice, and the disconnect handler uses it to
        /// choose which readiness check to rerun.
        /// </summary>
        protected MatchPlayer myMatchPlayer = null;

        /// <summary>
        /// Passed as a string to Connect in Awake.
        /// </summary>
        private byte version = 1;
        protected byte maxPlayers = 2;
        /// <summary>
        /// Player property that each client sets to 1 after loading. It is removed again in
        /// StartQuest and OnDestroy.
        /// </summary>
        protected string loadDoneKey = "load_done";

        /// <summary>
        /// These defaults stay in place when the arena data has no entry for the current match
        /// type.
        /// </summary>
        protected int minPing = 30;
        protected int maxPing = 90;

        public int MinPing
        {
            get { return minPing; }
        }
        public int MaxPing
        {
            get { return maxPing; }
        }

        /// <summary>
        /// Holds one MatchPlayer per PhotonPlayer, for both the local and remote players. Spawn
        /// RPCs add entries, and disconnects and OnDestroy remove them. CheckIfAllSpawned compares
        /// its count with the room count.
        /// </summary>
        protected Dictionary<PhotonPlayer, MatchPlayer> matchPlayers = new Dictionary<PhotonPlayer, MatchPlayer>();
        
        /// <summary>
        /// Returns null for a null player or an unknown player instead of throwing.
        /// </summary>
        public MatchPlayer GetMatchPlayer(PhotonPlayer player)
        {
            if (player == null)
            {
                return null;
            }
            MatchPlayer result = null;
            if (matchPlayers.TryGetValue(player, out result))
            {
                return result;
            }
            return null;
        }

        protected override void Awake()
        {
            ArenaNetworkMgr.networkType = ArenaNetworkMgr.NetworkType.Photon;
            base.Awake();

            // None marks the phase before the start. The property and disconnect handlers act on
            // this state.
            curProcess = GameProcess.None;
            if (!GameCore.IsInitialized)
            {
                ArenaNetworkMgr.Instance.Connect(version.ToString());
            }
        }

        /// <summary>
        /// The arena bundle is loaded, read into ArenaMgr, and unloaded. The ping range for the
        /// current match type is copied out before ArenaMgr.Clear discards the table, so the lookup
        /// must stay ahead of the clear.
        /// </summary>
        protected override IEnumerator LoadAdditiveGameData()
        {
            string data_key = "arenadata.telrenix";

            yield return ResourcesMgr.LoadAssetBundle(data_key);

            SystemData_Arena arenadata = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Arena") as SystemData_Arena;
            SystemDataMgr.Instance.ArenaMgr.Initialize(arenadata.data);

            ResourcesMgr.UnloadAssetBundle(data_key);

            // Ping 범위 적용
            SDataArena arena = SystemDataMgr.Instance.ArenaMgr.Find(ArenaNetworkMgr.Instance.matchType);
            if (arena != null)
            {
                minPing = arena.PingMin;
                maxPing = arena.PingMax;
            }

            SystemDataMgr.Instance.ArenaMgr.Clear();
        }

        protected override void Start()
        {
            Util.SetVolume();
            PlayBGM(this, defaultBGM.audio_id, defaultBGM.priority);

            // The waiting popup stays up until StartQuest cancels it. If it closes while the
            // process is still None, CheckIfStart leaves the match.
            Popup popup = PopupMgr.AddPopup(PopupType.PVPWAIT, CheckIfStart);
            popup.SetData(Util.LocalizedContentsString("WAITINGOTHERPLAYER"));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            matchPlayers.Clear();
            ArenaNetworkMgr.Instance.RemovePlayerProperty(loadDoneKey);
        }

        protected override void CreateQuest()
        {
            // Auto play is forced off and its HUD control is hidden before the quest is set up.
            auto_play = false;
            PlayerHUD.Instance.HideAutoPlay();
            
            InitQuest();
        }

        protected override void InitQuest()
        {
            // Every PlayerSpawner in the scene is initialized, including the team spawners, before
            // the local player is spawned.
            PlayerSpawner[] objs = FindObjectsOfType<PlayerSpawner>();
            for (int i = 0, count = objs.Length; i < count; ++i)
            {
                Spawner spawner = objs[i];
                spawner.Init();
            }

            if (GameCore.IsInitialized)
            {
                limit_time = GameMgr.game_data.LimitTime;

                Player player = Player.Instance;
                if (player != null)
                {
                    player.NewGame();
                    playerSpawner.SetLevel(player.Level);
                    playerSpawner.SetItems(player.InvenMgr.GetEquippedItems());
                }
            }

            // Once the local player exists, its spawner object is despawned and the player is
            // given the main camera's CameraMan if one is present.
            localPlayer = SpawnPlayer(0);
            if (localPlayer != null)
            {
                playerSpawner.Despawn();

                CameraMan cameraMan = Camera.main.GetComponent<CameraMan>();
                if (cameraMan != null)
                {
                    localPlayer.SetCameraMan(cameraMan);
                }
            }

            // The load-done flag is only raised when GameCore is initialized.
            if (GameCore.IsInitialized)
            {
                SetLoadDone();
            }
        }
        /// <summary>
        /// The value 1 is what CheckIfAllLoadDone reads back with an int cast and a
        /// greater-than-zero test. Setting the property triggers OnPhotonPlayerPropertiesChanged,
        /// which is how the master learns of it.
        /// </summary>
        private void SetLoadDone()
        {
            ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
            hashtable[loadDoneKey] = 1;
            ArenaNetworkMgr.Instance.SetPlayerProperties(hashtable);
        }

        /// <summary>
        /// The ok argument is ignored. Only the process state decides whether closing the popup
        /// leaves the match.
        /// </summary>
        private void CheckIfStart(bool ok)
        {
            if (curProcess == GameProcess.None)
            {
                ExitQuest(false);
            }
        }

        /// <summary>
        /// Reached by Invoke from RPC_StartQuest, or directly when the start delay has already
        /// passed. Clearing load_done here, before play, means a later property change cannot
        /// re-trigger the load check.
        /// </summary>
        protected override void StartQuest()
        {
            PopupMgr.CancelPopup(PopupType.PVPWAIT);

            ArenaNetworkMgr.Instance.RemovePlayerProperty(loadDoneKey);

            // The collected event data sources are handed to MecanimEventManager and the local
            // list is emptied.
            MecanimEventManager.SetEventDataSource(eventDataSources.ToArray());
            eventDataSources.Clear();

            Util.SetVolume();

            matchEnd = false;


            if (GameCore.IsInitialized)
            {
                // Ping reports begin 2 seconds after the start and then repeat every 5 seconds.
                InvokeRepeating("UpdatePing", 2.0f, 5.0f);
            }
        }

        /// <summary>
        /// Sends to All, including this client, so the local MatchPlayer's Ping is also updated
        /// through RPC_UpdatePing. GetMyPing then reads that value.
        /// </summary>
        private void UpdatePing()
        {
            if (curProcess != GameProcess.Play)
            {
                return;
            }

            if (GameCore.IsInitialized) 
            {
                photonView.RPC("RPC_UpdatePing", PhotonTargets.All, localPlayer.photonView.owner, ArenaNetworkMgr.Instance.GetPing());
            }
        }

        /// <summary>
        /// These overrides yield once and stop, and the two that follow do nothing. This means the
        /// base time check, success handling and fail handling do not run in this match type.
        /// </summary>
        protected override IEnumerator CheckTime()
        {
            yield return null;
        }

        protected override IEnumerator SuccessQuest()
        {
            yield return null;
        }
        public override void FailQuest()
        {
        }

        protected override void OnKeyMotherEnd()
        {
        }
        /// <summary>
        /// Acts only during Play. The camera and HUD are changed locally, then every client is told
        /// through RPC_OnEndPlayerDie, which here calls the empty OnEndPlayerDie.
        /// </summary>
        public override void EndPlayerDie()
        {
            if (CurProcess != GameProcess.Play)
            {
                return;
            }

            playerDie = true;

            PlayerHUD.Instance.ClearToast();

            if (lineCamera_Start != null && lineCamera_End != null)
            {
                localPlayer.CameraMan.OnEndPlayerDie(lineCamera_Start.position,
                                                     lineCamera_End.position);

                PlayerHUD.Instance.ClearHUD();
            }

            photonView.RPC("RPC_OnEndPlayerDie", PhotonTargets.All, localPlayer.photonView.owner);
        }
        protected override void OnEndPlayerDie()
        {
        }

        /// <summary>
        /// After the base exit, the result is reported as 1 or 0 from AmIWinner, the shared
        /// game_data is cleared, and the camp scene is loaded.
        /// </summary>
        public override void ExitQuest(bool is_ok = false)
        {
            base.ExitQuest(is_ok);

            if (GameCore.IsInitialized)
            {
                ArenaNetworkMgr.Instance.PlayEnd(AmIWinner() ? 1 : 0);

                game_data = null;

                SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
            }
        }

        void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            if (GameCore.IsInitialized)
            {
                ExitQuest(false);
            }
        }

        /// <summary>
        /// The leaver is removed first so that the offline branch of GetOtherTeamCount no longer
        /// counts them. Before the start, the master reruns a check because the room count has
        /// dropped. If no spawn command has been received yet, it rechecks loading. Otherwise it
        /// rechecks spawning, since the remaining players may now all be present.
        /// </summary>
        protected virtual void OnPhotonPlayerDisconnected(PhotonPlayer player)
        {
            RemoveMatchPlayer(player);

            // Abort if there are no players left
            if (!matchEnd && GetOtherTeamCount() < 1)
            {
                PopupMgr.CancelPopup(PopupType.PVPWAIT);

                SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find("MATCHSTOP");
                Popup popup = PopupMgr.AddPopup(PopupType.ONE, OnAllPlayerDisconnect);
                popup.SetData(localize.Name, localize.Contents);
            }

            switch (curProcess)
            {
                case GameProcess.None:    // Before WaitStart
                    if (ArenaNetworkMgr.Instance.IsMasterClient())
                    {
                        if (myMatchPlayer == null)
                        {
                            CheckIfAllLoadDone();
                        }
                        else
                        {
                            CheckIfAllSpawned();
                        }
                    }
                    break;
                case GameProcess.WaitStart:
                case GameProcess.Play:
                case GameProcess.WaitEnd:
                case GameProcess.End:
                    // TagObject is set by the spawn RPCs. For a player who left before spawning it
                    // is null, so the as-cast also yields null.
                    MoveController disconnectedPlayerController = player.TagObject as MoveController;

                    // Clear targets (there should never be more than one, but just in case)
                    if (localPlayer.TargetController != null && disconnectedPlayerController == localPlayer.TargetController)
                    {
                        localPlayer.CameraMan.ClearTargetMonster(false);
                    }
                    PlayerHUD.Instance.RemoveHP(disconnectedPlayerController);
                    break;
            }

            // Delete this player's objects (Photon will give an error if this isn't called)
            ArenaNetworkMgr.Instance.DestroyPlayerObjects(player);
            player.TagObject = null;
        }

        void OnDisconnectedFromPhoton()
        {
            if (GameCore.IsInitialized)
            {
                ExitQuest(false);
            }
        }

        /// <summary>
        /// The popup result is ignored. Any close of the match-stop popup leaves the match.
        /// </summary>
        protected virtual void OnAllPlayerDisconnect(bool ok = false)
        {
            ExitQuest(false);
        }

        /// <summary>
        /// Only the master acts, and only before the start. Each load-done property update may be
        /// the last one it was waiting for.
        /// </summary>
        protected void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            switch (curProcess)
            {
                case GameProcess.None:    // Before WaitStart
                    if (ArenaNetworkMgr.Instance.IsMasterClient())
                    {
                        CheckIfAllLoadDone();
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives up if the start is already pending, if spawn commands were already sent, or if
        /// fewer than two players are present. Otherwise it counts players whose load_done is above
        /// 0, and when every player is loaded it sends each one a spawn RPC. Online, the slot and
        /// team come from the ArenaPlayerInfo at the same index as the player list.
        /// </summary>
        protected void CheckIfAllLoadDone()
        {
            // Don't allow it if we are waiting for the quest to start
            if (curProcess != GameProcess.None || IsInvoking("StartQuest"))
            {
                return;
            }

            // Don't check if we've already sent start commands
            if (myMatchPlayer != null)
            {
                return;
            }

            int numPlayers = 2;

            // Don't allow it if the required number of players aren't in the match yet
            if (ArenaNetworkMgr.Instance.GetPlayerList().Length < numPlayers)
            {
                return;
            }

            // Check if all players are done loading (we are master and could not get this far without having loaded ourselves)
            int loadDones = 0;
            foreach (PhotonPlayer pp in ArenaNetworkMgr.Instance.GetPlayerList())
            {
                object isDone;
                if (pp.CustomProperties.TryGetValue(loadDoneKey, out isDone))
                {
                    // The stored value must be an int for this cast, as SetLoadDone writes it.
                    if ((int)isDone > 0)
                    {
                        loadDones++;
                    }
                }
            }
            if (loadDones >= ArenaNetworkMgr.Instance.GetPlayerList().Length)
            {
                // Everyone is done loading, send start commands to all clients
                for (int i = 0; i < ArenaNetworkMgr.Instance.GetPlayerList().Length; i++)
                {
                    PhotonPlayer pp = ArenaNetworkMgr.Instance.GetPlayerList()[i] as PhotonPlayer;

                    if (pp != null)
                    {
                        if (GameCore.IsInitialized)
                        {
                            ArenaNetworkMgr.ArenaPlayerInfo pi = ArenaNetworkMgr.Instance.GetPlayerInfo(i);
                            if (pi != null)
                            {
                                photonView.RPC("RPC_SpawnLocalPlayer", pp, pi.slotNum, pi.teamType);
                            }
                        }
                        else
                        {
                            // Offline split with numPlayers 2: count is 1, so index 0 gets Blue
                            // slot 0 and index 1 gets Red slot 0 (1 - 1).
                            var count = numPlayers/2;
                            if (i < count)
                            {
                                photonView.RPC("RPC_SpawnLocalPlayer", pp, i, TeamType.Blue);
                            }
                            else
                            {
                                photonView.RPC("RPC_SpawnLocalPlayer", pp, i - count, TeamType.Red);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With two players, the master's own entry from RPC_SpawnLocalPlayer plus the remote entry
        /// from RPC_SpawnNetPlayer makes 2, which equals the room count. The current network time
        /// is sent so that each receiver can subtract its own delay.
        /// </summary>
        protected void CheckIfAllSpawned()
        {
            if (curProcess != GameProcess.None || IsInvoking("StartQuest"))
            {
                return;
            }
            if (ArenaNetworkMgr.Instance.GetRoomPlayerCount() == matchPlayers.Count)
            {
                photonView.RPC("RPC_StartQuest", PhotonTargets.All, PhotonNetwork.time);
            }
        }

        /// <summary>
        /// Any team other than Blue or Red returns null, which callers test for. A slot past an
        /// array's end throws.
        /// </summary>
        protected NetPlayerSpawner GetNetPlayerSpawner(int spawner_index, TeamType team_type)
        {
            NetPlayerSpawner spawner = null;
            switch (team_type)
            {
                case TeamType.Blue:
                    spawner = blueTeamSpawners[spawner_index];
                    break;
                case TeamType.Red:
                    spawner = redTeamSpawners[spawner_index];
                    break;
            }
            return spawner;
        }

        protected MatchPlayer CreateMatchPlayer(TeamType team_type, Spawner spawner)
        {
            MatchPlayer match_player = new MatchPlayer();
            match_player.Init(team_type, spawner);
            return match_player;
        }
        /// <summary>
        /// A second add for the same player is ignored, so the first MatchPlayer registered for
        /// that player is kept.
        /// </summary>
        protected void AddMatchPlayer(PhotonPlayer photon_player, MatchPlayer match_player)
        {
            if (!matchPlayers.ContainsKey(photon_player))
            {
                matchPlayers.Add(photon_player, match_player);
            }
        }
        protected void RemoveMatchPlayer(PhotonPlayer photon_player)
        {
            if (matchPlayers.ContainsKey(photon_player))
            {
                matchPlayers.Remove(photon_player);
            }
        }
        
        public virtual void OnPlayerDie(Affect affect, MoveController die)
        {
        }

        [PunRPC]
        public void RPC_StartQuest(double start_time)
        {
            // Example: sent at time t and received 0.4 s later, StartQuest is invoked after 2.6 s,
            // so every client starts near t + 3. If it is received 3.5 s late, the quest starts at
            // once and limit_time is reduced by 3.5 to make up the difference.
            float start_delay = 3.0f;
            float sub_delay = (float)(PhotonNetwork.time - start_time);
            if (sub_delay > start_delay)
            {
                limit_time -= sub_delay;
                StartQuest();
            }
            else
            {
                Invoke("StartQuest", start_delay - sub_delay);
            }
        }
        
        [PunRPC]
        protected virtual void RPC_OnEndPlayerDie(PhotonPlayer die)
        {
            OnEndPlayerDie();
        }

        [PunRPC]
        public void RPC_SpawnLocalPlayer(int spawner_index, TeamType team_type)
        {
            if (localPlayer != null)
            {
                PhotonView playerView = localPlayer.gameObject.GetComponent<PhotonView>();
                if (playerView != null)
                {
                    playerView.viewID = ArenaNetworkMgr.Instance.AllocateViewID();
                    playerView.owner.TagObject = localPlayer;

                    NetPlayerSpawner spawner = GetNetPlayerSpawner(spawner_index, team_type);
                    if (spawner != null)
                    {
                        playerSpawner.CachedTransform.position = spawner.transform.position;
                        playerSpawner.CachedTransform.rotation = spawner.transform.rotation;
                        playerSpawner.SetCachedTransform();
						myMatchPlayer = CreateMatchPlayer(team_type, playerSpawner);
						AddMatchPlayer(playerView.owner, myMatchPlayer);
                    }
                    //장비
                    var equiped = Player.Instance.InvenMgr.GetEquippedItems();
                    //버프
                    var callerBuff = new List<BMNet.CharacterBuff>();
                    if (Player.Instance.Buff != null)
                    {
                        for (int i = 0, count = Player.Instance.Buff.Count; i < count; ++i)
                        {
                            var buff = Player.Instance.Buff[i];
                            // Only the five listed buff types are sent to the other clients; all
                            // other buffs stay local.
                            switch ((BMNet.SkillType)buff.type)
                            {
                                case BMNet.SkillType.RC_ASK_WPN:
                                case BMNet.SkillType.RC_ASK_PT:
                                case BMNet.SkillType.RC_ASK_CD:
                                case BMNet.SkillType.RC_ASK_CS:
                                case BMNet.SkillType.RC_ASK_AUTO:
                                    callerBuff.Add(buff);
                                    break;
                            }
                        }
                    }

                    photonView.RPC("RPC_SpawnNetPlayer", PhotonTargets.Others, playerView.viewID, spawner_index, team_type,
                        Player.Instance.Name,
                        Player.Instance.Level,
                        Util.ObjectToByteArray(equiped),
                        Util.ObjectToByteArray(callerBuff),
                        Player.Instance.Emblem,
                        Player.Instance.Guild);

                    
                }
            }
        }
        
        [PunRPC]
        public void RPC_SpawnNetPlayer(int viewid, int spawner_index, TeamType team_type, string name, int lv, byte [] all_eqiped, byte [] buffs, int emblem, string guild_name)
        {
            NetPlayerSpawner spawner = GetNetPlayerSpawner(spawner_index, team_type);

            if (spawner != null)
            {
                bool _isMyTeam = IsMyTeam(team_type);
                spawner.SetPlayerInfo(name, lv, _isMyTeam, Util.ByteArrayToObject(all_eqiped) as List<BMNet.InventoryData>,
                    Util.ByteArrayToObject(buffs) as List<BMNet.CharacterBuff>, emblem, guild_name);
                spawner.Init();

                GameObject spawnedObj = spawner.Spawn();
                if (spawnedObj != null)
                {
                    PhotonView photonView = spawnedObj.GetComponent<PhotonView>();
                    if (photonView != null)
                    {
                        photonView.viewID = viewid;
                        photonView.owner.TagObject = spawnedObj.GetComponent<NetPlayerController>();

                        // The spawner is despawned and the remote player is registered. On the
                        // master, this may complete the set that CheckIfAllSpawned is waiting for.
                        spawner.Despawn();
						MatchPlayer match_player = CreateMatchPlayer(team_type, spawner);
						AddMatchPlayer(photonView.owner, match_player);

                        if (ArenaNetworkMgr.Instance.IsMasterClient()) 
                        {
                            CheckIfAllSpawned();
                        }
                    }
                }
            }
        }

        [PunRPC]
        public void RPC_UpdatePing(PhotonPlayer player, int ping)
        {
            // Pings from players not yet in matchPlayers are dropped.
            if (matchPlayers.ContainsKey(player))
            {
                MatchPlayer matchPlayer = matchPlayers[player];
                matchPlayer.Ping = ping;
            }
        }

        public bool IsMyTeam(TeamType team_type)
        {
            // Online, the team is compared with this client's ArenaPlayerInfo. Offline, it is
            // compared with myMatchPlayer. It returns false if neither is known.
            if (GameCore.IsInitialized)
            {
                ArenaNetworkMgr.ArenaPlayerInfo myInfo = ArenaNetworkMgr.Instance.GetMyPlayerInfo();
                if (team_type == myInfo.teamType)
                {
                    return true;
                }
            }
            else if (myMatchPlayer != null && myMatchPlayer.GetTeamType() == team_type)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Online, the count is the number of indexes in the player list whose ArenaPlayerInfo has
        /// a different team from this client's. Offline, it counts matchPlayers entries on the
        /// other team. Example: one Blue and one Red player gives 1; after the Red player leaves,
        /// it gives 0 and the match-stop popup appears. It returns 0 when this client's own team is
        /// unknown.
        /// </summary>
        protected int GetOtherTeamCount()
        {
            int count = 0;

            if (GameCore.IsInitialized)
            {
                ArenaNetworkMgr.ArenaPlayerInfo myInfo = ArenaNetworkMgr.Instance.GetMyPlayerInfo();
                if (myInfo != null)
                {
                    for (int i = 0; i < ArenaNetworkMgr.Instance.GetPlayerList().Length; ++i)
                    {
                        ArenaNetworkMgr.ArenaPlayerInfo pi = ArenaNetworkMgr.Instance.GetPlayerInfo(i);
                        if (pi != null)
                        {
                            if (myInfo.teamType != pi.teamType)
                            {
                                count = count + 1;
                            }
                        }
                    }
                }
            }
            else if (myMatchPlayer != null)
            {
                foreach (MatchPlayer mp in matchPlayers.Values)
                {
                    if (myMatchPlayer.GetTeamType() != mp.GetTeamType())
                    {
                        count = count + 1;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Returns false in this class, so ExitQuest reports 0 unless a subclass overrides it.
        /// </summary>
        protected virtual bool AmIWinner()
        {
            return false;
        }

        /// <summary>
        /// Returns 0 until this client has been placed by RPC_SpawnLocalPlayer.
        /// </summary>
        public int GetMyPing()
        {
            if (myMatchPlayer != null)
            {
                return myMatchPlayer.Ping;
            }

            return 0;
        }
    }
}
