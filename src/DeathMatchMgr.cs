/*
 * Runs a two-team timed match for up to six players. StartQuest resets all scores, spawns every
 * match player and builds a score row for each; a fade and the round intro then call OnStartPlay,
 * which starts the CheckTime clock. Deaths reported through OnPlayerDie add kills, deaths and team
 * points. On the dying player's client they also raise bonus events by RPC, which every client
 * applies in OnMatchEvent. When time runs out, a tie switches to sudden death; otherwise
 * ShowResult picks the winner, reports the result and opens the end popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	public class DeathMatchMgr : NetMatchMgr
	{
		/// <summary>
		/// Per-player scoreboard row, filled once at spawn from the MatchPlayer and afterwards
		/// changed only by kill, death, assist, bonus and disconnect handling.
		/// </summary>
		public class PlayerScore
		{
			public int emblem;
			public int helmet;
			public int level;
			public int kill;
			public int death;
			public int assist;
			public int score;
			public bool disconnected;
			public string guild = string.Empty;
			public string nickname = string.Empty;
			public TeamType teamType = TeamType.None;
		}
		
		/// <summary>
		/// Number of consecutive kills by the local player after which every further kill raises
		/// ChainKill; the streak resets when the local player kills themselves or dies.
		/// </summary>
		const int chainKillCountMin = 5;
		
		private DeathmatchHUD hud;
		/// <summary>
		/// Player credited with FirstKill this match; while it is null the next FirstKill event
		/// scores, and once set, later FirstKill events give no points.
		/// </summary>
		private PhotonPlayer firstKill;
		/// <summary>
		/// Points per team, indexed by TeamType cast to int for Red and Blue.
		/// </summary>
		private int[] teamScore;
		private int myChainKillCount;
		private bool suddenDeath;
		/// <summary>
		/// Last Time.time at which each other controller damaged the local player; read on the
		/// local player's death to award assists within 5 seconds, then cleared.
		/// </summary>
		private Dictionary<MoveController, float> assistant = new Dictionary<MoveController, float>();
		protected Dictionary<PhotonPlayer, PlayerScore> playerScores = new Dictionary<PhotonPlayer, PlayerScore>();
		
		public int[] TeamScore { get { return teamScore; } }
		public Dictionary<PhotonPlayer, PlayerScore> PlayerScores { get { return playerScores; } }
		
		protected override void Awake()
		{
			maxPlayers = 6;
			teamScore = new int[2];
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
			
			hud = PlayerHUD.Instance as DeathmatchHUD;
			hud.ClearHUD();
		}
		
		/// <summary>
		/// Resets all per-match state before spawning. playerScores must be cleared first because
		/// SpawnAllPlayers uses Add, which throws on a key already present.
		/// </summary>
		protected override void StartQuest()
		{
			base.StartQuest();
			curProcess = GameProcess.WaitStart;
			if (GameCore.IsInitialized)
			{
				hud.SetRemainTime(limit_time);
				elapsed_time = 0.0f;
			}
			suddenDeath = false;
			myChainKillCount = 0;
			firstKill = null;
			assistant.Clear();
			playerScores.Clear();
			teamScore[(int)TeamType.Red] = 0;
			teamScore[(int)TeamType.Blue] = 0;
			playerDie = false;
			
			SpawnAllPlayers();
			
			hud.SetAllUserState(GlobalParser.ToList(matchPlayers));
			
			hud.fade.Opacity = 1.0f;
			hud.ResetAllCooltime();
			// The screen starts fully black and fades in. PlayQuest runs when the fade ends, and
			// play only begins once the HUD round intro calls OnStartPlay.
			StartCoroutine(hud.FadeIn(1f, 1.5f, Color.black,  PlayQuest));
		}
		
		/// <summary>
		/// Spawn must come before reading emblem and guild, because MatchPlayer takes those two
		/// from the controller that Spawn creates; without a controller they fall back to 1 and an
		/// empty string.
		/// </summary>
		protected void SpawnAllPlayers()
		{
			foreach (KeyValuePair<PhotonPlayer, MatchPlayer> kv in matchPlayers)
			{
				kv.Value.Spawn();
				
				PlayerScore _score = new PlayerScore();
				_score.emblem = kv.Value.GetEmblem();
				_score.guild = kv.Value.GetGuild();
				_score.nickname = kv.Key.NickName;
				_score.helmet = kv.Value.GetHelmet();
				_score.level = kv.Value.GetLevel();
				_score.teamType = kv.Value.GetTeamType();
				playerScores.Add(kv.Key, _score);
			}
		}
		
		private void PlayQuest()
		{
			hud.PlayRound(OnStartPlay, 1.0f);
		}
		
		protected override void OnStartPlay()
		{
			curProcess = GameProcess.Play;
			
			if (GameCore.UseTargeting == false)
			{
				localPlayer.CameraMan.UnLock();
			}
			
			if (GameCore.IsInitialized)
			{
				// The match clock only runs when GameCore is initialized.
				StartCoroutine(CheckTime());
			}
		}
		
		/// <summary>
		/// Counts wall-clock time with realtimeSinceStartup, so timeScale changes do not slow it.
		/// Each tick in Play adds the real gap since the previous tick to elapsed_time and
		/// play_time, about one second apart. The loop stops at the limit after calling
		/// CheckIfEndQuest, or when the match enters WaitEnd or End.
		/// </summary>
		protected override IEnumerator CheckTime()
		{
			float start_time = Time.realtimeSinceStartup;
			while (true)
			{
				if (curProcess == GameProcess.Play)
				{
					float defTime = Time.realtimeSinceStartup - start_time;
					start_time = Time.realtimeSinceStartup;
					
					elapsed_time += defTime;
					play_time += defTime;
					
					hud.SetRemainTime(limit_time - elapsed_time);
					
					if (elapsed_time >= limit_time)
					{
						hud.SetRemainTime(0);
						CheckIfEndQuest();
						break;
					}
				}
				else if (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.End)
				{
					break;
				}
				
				yield return new WaitForSeconds(1f);
			}
		}
		
		/// <summary>
		/// Called at time out and, during sudden death, after every death. A tie only sets
		/// suddenDeath so that the next death rechecks: for example, 12 to 12 at time out stays
		/// open, and a kill that makes it 15 to 12 calls ShowResult.
		/// </summary>
		private void CheckIfEndQuest()
		{
			if (teamScore[(int)TeamType.Red] == teamScore[(int)TeamType.Blue])
			{
				suddenDeath = true;
			}
			else
			{
				ShowResult();
			}
		}
		
		private void ShowResult()
		{
			bool _bWinner = AmIWinner();
			if (_bWinner)
			{
				PlayBGM(this, successBGM.audio_id, successBGM.priority);
				localPlayer.OnPlayerSuccess();
			}
			else
			{
				PlayBGM(this, failBGM.audio_id, failBGM.priority);
				localPlayer.OnPlayerFail();
			}
			
			// With GameCore initialized, the result and achievements go to the server and
			// OnEndQuest shows the popup when the reply arrives. Otherwise the session is dropped
			// and the HUD ends at once, with no popup.
			if (GameCore.IsInitialized)
			{
				List<Achievement> achievements = new List<Achievement>();
				AchievementMgr achievementMgr = Player.Instance.AchievementMgr;
				if (achievementMgr != null)
					achievements.AddRange(achievementMgr.OnEndQuest(recorder, BMNet.QuestType.QuestType_Arena, _bWinner));
				
				WebController.Instance.RequestArenaEnd(_bWinner, ArenaNetworkMgr.Instance.matchType, achievements, this.OnEndQuest<object>);
			}
			else
			{
				ArenaNetworkMgr.Instance.Disconnect();
				hud.EndGame();
			}
			
			// Setting End stops CheckTime, cancels WaitForRespawn and makes OnPlayerDie ignore any
			// further deaths.
			matchEnd = true;
			curProcess = GameProcess.End;
		}
		
		/// <summary>
		/// True only when the local player's team has strictly more points; on a tie every client
		/// gets false.
		/// </summary>
		protected override bool AmIWinner()
		{
			if (teamScore[(int)TeamType.Red] > teamScore[(int)TeamType.Blue])
			{
				if (myMatchPlayer.GetTeamType() == TeamType.Red)
				{
					return true;
				}
			}
			else if (teamScore[(int)TeamType.Red] < teamScore[(int)TeamType.Blue])
			{
				if (myMatchPlayer.GetTeamType() == TeamType.Blue)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Callback for the arena end request. data is cast to Res_ArenaEnd and becomes null if it
		/// is any other type; closing the popup calls ExitQuest.
		/// </summary>
		protected void OnEndQuest<T>(T data)
		{
			hud.EndGame();
			
			BMNet.Res_ArenaEnd res = data as BMNet.Res_ArenaEnd;
			if (GameCore.IsInitialized == false)
			{
				ArenaNetworkMgr.Instance.Disconnect();
			}
			Popup popup = PopupMgr.AddPopup(PopupType.DEATHMATCHEND, ExitQuest);
			popup.SetData<BMNet.Res_ArenaEnd>(res);
		}
		
		protected override void OnAllPlayerDisconnect(bool ok = false)
		{
			// 내가 연결을 끊었거나 다른 사람이 팅겨서 match player에 없을 경우
			if (myMatchPlayer == null)
			{
				ExitQuest(false);
				return;
			}
			TeamType _team = myMatchPlayer.GetTeamType();
			// A result is given only when at least 60 seconds have passed and the local team has
			// more than 10 points. The other team is zeroed so CheckIfEndQuest sees no tie and the
			// local team wins; for example, 14 to 20 becomes 14 to 0. Otherwise both scores are
			// zeroed and the quest exits with no result.
			if (elapsed_time >= 60.0f && teamScore[(int)_team] > 10)
			{
				int _idx = _team == TeamType.Red ? (int)TeamType.Blue : (int)TeamType.Red;
				teamScore[_idx] = 0;
				CheckIfEndQuest();
			}
			else
			{
				teamScore[(int)TeamType.Red] = 0;
				teamScore[(int)TeamType.Blue] = 0;
				ExitQuest(false);
			}
		}
		
		/// <summary>
		/// Ignored outside Play. The playerDie guard means repeated calls for one death start only
		/// one respawn countdown.
		/// </summary>
		public override void EndPlayerDie()
		{
			if (CurProcess != GameProcess.Play)
			{
				return;
			}
			if (playerDie)
				return;		
			playerDie = true;
			PlayerHUD.Instance.ClearToast();
			if (lineCamera_Start != null && lineCamera_End != null)
			{
				localPlayer.CameraMan.OnEndPlayerDie(lineCamera_Start.position, lineCamera_End.position);
				hud.SetObserveMode(true);
			}
			StartCoroutine(WaitForRespawn());
		}
		
		/// <summary>
		/// Counts down from 10 and shows a toast each second while in Play. Other states still
		/// count down without a toast, and WaitEnd or End cancels the countdown. The player is
		/// revived only if the match is still in Play when it reaches zero.
		/// </summary>
		IEnumerator WaitForRespawn()
		{
			string format = Util.LocalizedContentsString("REVIVECOUNT");
			int wait_time = 10;
			while (wait_time > 0)
			{
				if (curProcess == GameProcess.Play)
				{
					PlayerHUD.Instance.AddToast(string.Format(format, wait_time));
				}
				else if (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.End)
				{
					yield break;
				}
				wait_time--;
				yield return new WaitForSeconds(1f);
			}
			if (curProcess == GameProcess.Play)
			{
				OnRevive();
				RevivePlayer(true);
			}
		}
		
		/// <summary>
		/// The playerDie check makes the revive run once per death. The local player is spawned
		/// here, and the RPC lets the other clients spawn their copy of this player.
		/// </summary>
		protected override void RevivePlayer(bool is_revive)
		{
			if (playerDie == false)
				return;
			
			if (lineCamera_Start != null && lineCamera_End != null)
			{
				localPlayer.CameraMan.OnPlayerRevive();
				hud.SetObserveMode(false);
			}
			playerDie = false;
			if (myMatchPlayer != null)
			{
				myMatchPlayer.Spawn();
				hud.OnUserRevive(myMatchPlayer);	
			}
			
			PlayerHUD.Instance.ResetAllCooltime();
			// 자기 자신 제외 다른 플레이어에게 리스폰 알림
			photonView.RPC("RPC_ReviveNetPlayer", PhotonTargets.Others, localPlayer.photonView.owner);
			if (localPlayer != null)
			{
				localPlayer.CharacterAnimation.Revive();
			}
		}
		
		/// <summary>
		/// Records the latest hit time per attacker; hits with no creator or from the local player
		/// itself are ignored.
		/// </summary>
		public void OnPlayerDamage(Affect_Damage affect)
		{
			if (affect.Creator == null || affect.Creator == localPlayer)
				return;
			
			if (assistant.ContainsKey(affect.Creator) == false)
				assistant.Add(affect.Creator, Time.time);
			else
				assistant[affect.Creator] = Time.time;
		}
		
		/// <summary>
		/// Runs on every client for every death. Scores are updated locally on each client, but
		/// bonus events are sent by RPC only from the dying player's client, or from the killer's
		/// client for ChainKill. That way each event is applied once on every client through
		/// OnMatchEvent.
		/// </summary>
		public override void OnPlayerDie(Affect affect, MoveController die)
		{
			if (curProcess == GameProcess.End)
			{
				return;
			}
			
			// Each kill is worth 3. The killer's own score gets it unless the death was
			// self-inflicted, and the team opposite the victim always gets it, so a suicide still
			// gives the other team 3 points.
			int _score = 3;
			if (affect.Creator != die && playerScores.ContainsKey(affect.Creator.photonView.owner))
			{
				PlayerScore creator_score = playerScores[affect.Creator.photonView.owner];
				creator_score.kill++;
				creator_score.score += _score;
			}
			
			if (playerScores.ContainsKey(die.photonView.owner))
			{
				PlayerScore dieScore = playerScores[die.photonView.owner];
				dieScore.death++;
				TeamType _team = dieScore.teamType == TeamType.Red ? TeamType.Blue : TeamType.Red;
				AddTeamScore(_team, _score);
			}
			
			hud.OnUserDie(matchPlayers[die.photonView.owner], die, affect, _score);
			
			// Chain kills are counted on the killer's client; a self-kill resets the streak.
			if (affect.Creator == localPlayer)
			{
				if (die != localPlayer)
				{
					myChainKillCount += 1;
					if (myChainKillCount >= chainKillCountMin)
					{
						photonView.RPC("RPC_SendMatchEvent", PhotonTargets.All, affect.Creator.photonView.owner, MatchEvent.ChainKill);
					}
				}
				else
				{
					myChainKillCount = 0;
				}
			}
			else if (die == localPlayer)
			{
				if (firstKill == null)
				{
					// Sent via the server so that every client, the sender included, receives
					// FirstKill events in the same order and agrees on which one sets firstKill.
					photonView.RPC("RPC_SendMatchEvent", PhotonTargets.AllViaServer, affect.Creator.photonView.owner, MatchEvent.FirstKill);
				}
				if (CheckIfKillAll())
				{
					photonView.RPC("RPC_SendMatchEvent", PhotonTargets.All, affect.Creator.photonView.owner, MatchEvent.KillAll);
				}
				if (affect.GetActionType() == ActionType.Back)
				{
					photonView.RPC("RPC_SendMatchEvent", PhotonTargets.All, affect.Creator.photonView.owner, MatchEvent.Backstab);
				}
				if (die.PartAttackBy == affect.Creator)
				{
					photonView.RPC("RPC_SendMatchEvent", PhotonTargets.All, affect.Creator.photonView.owner, MatchEvent.FatalDeath);
				}
				// The killer earns KillSlaughter for ending the local player's streak of
				// chainKillCountMin or more kills.
				if (myChainKillCount >= chainKillCountMin)
				{
					photonView.RPC("RPC_SendMatchEvent", PhotonTargets.All, affect.Creator.photonView.owner, MatchEvent.KillSlaughter);
				}
				myChainKillCount = 0;
				
				// Every other player who hit the local player within the last 5 seconds gets an
				// Assist; the killer is skipped so that a kill never also counts as an assist.
				foreach (KeyValuePair<MoveController, float> kv in assistant)
				{
					if (kv.Key == affect.Creator)
						continue;
					
					float _elapsed = Time.time - kv.Value;
					if (_elapsed <= 5f)
					{
						photonView.RPC("RPC_SendMatchEvent", PhotonTargets.All, kv.Key.photonView.owner, MatchEvent.Assist);
					}
				}
				
				assistant.Clear();
			}
			
			// In sudden death each death rechecks the scores, so the first death that breaks the
			// tie ends the match.
			if (suddenDeath)
			{
				CheckIfEndQuest();
			}
		}
		
		/// <summary>
		/// True only when no controller in players is alive; an empty list also returns true.
		/// </summary>
		private bool CheckIfKillAll()
		{
			int _count = players.Count;
			for (int i = 0; i < _count; i++)
			{
				MoveController _controller = players[i];
				if (_controller.HP.IsAlive)
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Events for players no longer in matchPlayers are dropped.
		/// </summary>
		[PunRPC]
		private void RPC_SendMatchEvent(PhotonPlayer creator, MatchEvent match_event)
		{
			if (matchPlayers.ContainsKey(creator))
			{
				OnMatchEvent(creator, match_event);
			}
		}
		
		/// <summary>
		/// Turns an event into points. Assist only raises the assist count and gives no points;
		/// KillAll and KillSlaughter give 2; ChainKill, FatalDeath and Backstab give 1; FirstKill
		/// gives 2 only the first time. The points go to both the player's score and their team,
		/// and the HUD announces them.
		/// </summary>
		private void OnMatchEvent(PhotonPlayer creator, MatchEvent match_event)
		{
			if (playerScores.ContainsKey(creator))
			{
				PlayerScore _creator_score = playerScores[creator];
				int point = 0;
				switch (match_event)
				{
				case MatchEvent.Assist:
					_creator_score.assist++;
					break;
				case MatchEvent.KillAll:
					point = 2;
					break;
				case MatchEvent.ChainKill:
					point = 1;
					break;
				case MatchEvent.KillSlaughter:
					point = 2;
					break;
				case MatchEvent.FirstKill:
					if (firstKill == null)
					{
						point = 2;
						firstKill = creator;
					}
					break;
				case MatchEvent.FatalDeath:
					point = 1;
					break;
				case MatchEvent.Backstab:
					point = 1;
					break;
				default:
					break;
				}
				
				if (point > 0)
				{
					hud.BestPlay(match_event, _creator_score.teamType, creator.NickName, point);
					_creator_score.score += point;
					AddTeamScore(_creator_score.teamType, point);
				}
			}
		}
		
		/// <summary>
		/// team_type must be Red or Blue, since it indexes the two-slot array.
		/// </summary>
		private void AddTeamScore(TeamType team_type, int point)
		{
			teamScore[(int)team_type] += point;
			hud.SetTeamScore(team_type, teamScore[(int)team_type]);
		}
		
		/// <summary>
		/// The score row is kept and only marked disconnected, so the player stays on the
		/// scoreboard.
		/// </summary>
		protected override void OnPhotonPlayerDisconnected(PhotonPlayer player)
		{
			if (playerScores.ContainsKey(player))
			{
				PlayerScore creator_score = playerScores[player];
				creator_score.disconnected = true;
			}
			
			if (matchPlayers.ContainsKey(player))
			{
				hud.OnUserDisconnect(matchPlayers[player]);
			}
			
			base.OnPhotonPlayerDisconnected(player);
		}	
		
		/// <summary>
		/// Networks the revive player.
		/// 자기 자신이 리스폰 했기때문에 자기자신을 제외한 다른 사람들에게 리스폰 신호를 전송
		/// </summary>
		/// <param name='creator'>
		/// Player ID
		/// </param>
		[PunRPC]
		private void RPC_ReviveNetPlayer(PhotonPlayer creator)
		{
			if (matchPlayers.ContainsKey(creator))
			{
				MatchPlayer _matchPlayer = matchPlayers[creator];
				if (_matchPlayer != null)
				{
					// Check if revived player is alive 
					MoveController _myController = _matchPlayer.GetController();
					// Skips the spawn when this client already shows the player alive, so a
					// duplicate or late revive does not spawn the player twice.
					if (_myController != null && _myController.HP.IsAlive == true)
						return;
					
					_matchPlayer.Spawn();
					hud.OnUserRevive(_matchPlayer);
				}
			}
		}
	}
}
