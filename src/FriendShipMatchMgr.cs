/*
 * Runs a two-player duel decided by a majority of rounds. StartQuest sets the match point and
 * starts a round, which spawns both players and fades in before play; the first death in a round
 * records that round's winner. OnEndPlayerDie starts a five second countdown to ShowRoundResult.
 * ShowRoundResult either ends the match and reports the result, or waits for every client to call
 * ready, after which the master client broadcasts a synchronized start for the next round. Time
 * running out starts sudden death rather than ending the round.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Ire
{
	public class FriendShipMatchMgr : NetMatchMgr
	{
		private int maxRound = 3;
		private int curRound;
		
		private PvPHUD hud;
		public SuddenDeathController suddenDeath;
		
		/// <summary>
		/// Winner of each round, keyed by round number counting from 1.
		/// </summary>
		private Dictionary<int, MoveController> roundResult = new Dictionary<int, MoveController>();
		private int matchPoint;
		
		private NetPlayerController otherPlayer;
		
		private MoveController finalWinner;
		
		public int MaxRound { get { return maxRound; } }
		public int CurRound { get { return curRound; } }
		
		protected override void Awake()
		{
			maxPlayers = 2;
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
			hud = PlayerHUD.Instance as PvPHUD;
			hud.ClearHUD();
		}
		
		protected override void StartQuest()
		{
			base.StartQuest();
			finalWinner = null;
			
			roundResult.Clear();
			// Majority needed to win: with 3 rounds, 3 / 2 = 1.5 rounds up to 2.
			matchPoint = Mathf.CeilToInt((float)maxRound / 2.0f);
			
			StartRound();
		}
		
		/// <summary>
		/// Runs at the start of every round, including through Invoke from RPC_StartRound. If the
		/// local player died last round, the camera is restored before the respawn.
		/// </summary>
		private void StartRound()
		{
			curProcess = GameProcess.WaitStart;
			
			if (playerDie && lineCamera_Start != null && lineCamera_End != null)
			{
				localPlayer.CameraMan.OnPlayerRevive();
			}
			
			if (GameCore.IsInitialized)
			{
				hud.SetRemainTime(limit_time);
				elapsed_time = 0.0f;
			}
			
			playerDie = false;
			
			SpawnAllPlayers();
			
			hud.fade.Opacity = 1.0f;
			hud.ResetAllCooltime();
			StartCoroutine(hud.FadeIn(1f, 1.5f, Color.black, PlayRound));
		}
		
		/// <summary>
		/// Respawning also clears every MatchPlayer's Ready flag through Reset, so readiness is
		/// rebuilt each round. otherPlayer is taken from whichever match player is not the local
		/// one and picks up the new controller on each spawn.
		/// </summary>
		protected void SpawnAllPlayers()
		{
			foreach (var matchPlayer in matchPlayers.Values)
			{
				matchPlayer.Spawn();
				
				// 자기 이름으로 못 찾음
				if (matchPlayer != myMatchPlayer)
				{
					otherPlayer = matchPlayer.GetController() as NetPlayerController;
				}
			}
		}
		
		/// <summary>
		/// curRound is raised here, after the fade, so the first round is 1 and matches the
		/// roundResult keys.
		/// </summary>
		private void PlayRound()
		{
			curRound++;
			localPlayer.PlayGesture(0);
			hud.PlayRound(OnStartPlay, 1.0f, 1.0f);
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
				StartCoroutine(CheckTime());
			}
		}
		
		/// <summary>
		/// Uses the same real-time clock as the deathmatch, but reaching the limit does not end the
		/// round: it starts sudden death and leaves the round to end on the next death.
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
						StartSuddenDeath();
						hud.SetRemainTime(0);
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
		
		private void StartSuddenDeath()
		{
			if (suddenDeath != null)
				suddenDeath.StartSuddenDeath();
		}
		
		/// <summary>
		/// Shows a toast each second from wait_endtime down to 1, then the round result; Pause
		/// holds the countdown without decrementing it. For example, wait_endtime 5 gives toasts 5,
		/// 4, 3, 2, 1, and the result about five seconds later.
		/// </summary>
		protected IEnumerator WaitEndRound()
		{
			while (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.Pause)
			{
				if (curProcess == GameProcess.Pause)
				{
					yield return new WaitForSeconds(1f);
					continue;
				}
				
				if (wait_endtime != 0)
				{
					string format = Util.LocalizedContentsString("EndGameTimer");
					string toast = string.Format(format, wait_endtime);
					PlayerHUD.Instance.AddToast(toast);
				}
				else
				{
					if (curProcess != GameProcess.End)
					{
						ShowRoundResult();
						curProcess = GameProcess.End;
					}
					break;
				}
				wait_endtime--;
				
				yield return new WaitForSeconds(1f);
			}
		}
		
		private void ShowRoundResult()
		{
			hud.ClearHUD();
			
			if (suddenDeath != null)
				suddenDeath.EndSuddenDeath();
			
			MoveController roundWin = roundResult[curRound];
			if (roundWin == (MoveController)localPlayer)
			{
				localPlayer.OnPlayerSuccess();
			}
			else
			{
				localPlayer.OnPlayerFail();
			}
			
			// Checked after every round: the match ends as soon as one side holds matchPoint round
			// wins, for example 2 to 0 after round two. Otherwise the HUD ends the round and calls
			// SetReady.
			if (GetMyScore() >= matchPoint)
			{
				finalWinner = localPlayer;
			}
			else if (GetOtherScore() >= matchPoint)
			{
				finalWinner = otherPlayer;
			}
			
			if (finalWinner == null)
			{
				hud.EndRound(SetReady);
			}
			else
			{
				bool _bWinner = false;
				if (finalWinner == (MoveController)localPlayer)
				{
					_bWinner = true;
				}
				
				if (_bWinner)
				{
					PlayBGM(this, successBGM.audio_id, successBGM.priority);
				}
				else
				{
					PlayBGM(this, failBGM.audio_id, failBGM.priority);
				}
				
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
				}
				
				matchEnd = true;
			}
		}
		
		protected void OnEndQuest<T>(T data)
		{
			BMNet.Res_ArenaEnd res = data as BMNet.Res_ArenaEnd;
			if (GameCore.IsInitialized == false)
			{
				ArenaNetworkMgr.Instance.Disconnect();
			}
			Popup popup = PopupMgr.AddPopup(PopupType.PVPEND, ExitQuest);
			popup.SetData<BMNet.Res_ArenaEnd>(res);
		}
		
		/// <summary>
		/// Broadcasts the local player's readiness to every client, the sender included.
		/// </summary>
		private void SetReady(bool ok = false)
		{
			photonView.RPC("RPC_SetReady", PhotonTargets.All, localPlayer.photonView.owner);
		}
		
		[PunRPC]
		private void RPC_SetReady(PhotonPlayer ready)
		{
			if (matchPlayers.ContainsKey(ready))
			{
				MatchPlayer _matchPlayer = matchPlayers[ready];
				if (_matchPlayer != null)
				{
					_matchPlayer.Ready = true;
					// Only the master client counts readiness, so only one RPC_StartRound goes
					// out.
					if (ArenaNetworkMgr.Instance.IsMasterClient())
					{
						CheckIfAllReady();
					}
				}
			}
		}
		
		private void CheckIfAllReady()
		{
			int _readyCount = 0;
			foreach (var matchPlayer in matchPlayers.Values)
			{
				if (matchPlayer == null)
					continue;
				
				if (matchPlayer.Ready)
				{
					_readyCount += 1;
				}
			}
			
			// Starts only when the number of ready players equals the room player count.
			if (ArenaNetworkMgr.Instance.GetRoomPlayerCount() == _readyCount)
			{
				photonView.RPC("RPC_StartRound", PhotonTargets.All, PhotonNetwork.time);
			}
		}
		
		[PunRPC]
		private void RPC_StartRound(double start_time)
		{
			const float DELAY_TIME = 3f;
			float diff_sec = (float)(PhotonNetwork.time - start_time);
			
			if (diff_sec > DELAY_TIME)
			{
				limit_time -= diff_sec;
				StartRound();
			}
			else
			{
				Invoke("StartRound", DELAY_TIME - diff_sec);
			}
		}
		
		public Dictionary<int, MoveController> GetRoundResult()
		{
			return roundResult;
		}
		
		/// <summary>
		/// The winner is the local player unless the local player is the one who died. Only the
		/// first result per round is kept, so a second death in the same round changes nothing.
		/// </summary>
		public override void OnPlayerDie(Affect affect, MoveController die)
		{
			MoveController winner = localPlayer;
			if (die == (MoveController)localPlayer)
			{
				winner = otherPlayer;
			}
			
			if (!roundResult.ContainsKey(curRound))
				roundResult.Add(curRound, winner);
		}
		
		public int GetMyScore()
		{	
			return GetScore(localPlayer);
		}
		
		public int GetOtherScore()
		{
			return GetScore(otherPlayer);
		}
		
		/// <summary>
		/// Counts the rounds whose stored winner is this controller.
		/// </summary>
		private int GetScore(MoveController player)
		{	
			int wincount = 0;
			foreach (MoveController value in roundResult.Values)
			{
				if (value == player)
				{
					wincount++;
				}
			}
			
			return wincount;
		}
		
		public string GetOtherName()
		{
			if (otherPlayer != null)
				return otherPlayer.Comrade_Name;
			
			return string.Empty;
		}
		
		/// <summary>
		/// If at least one round was played and there is no winner yet, every round is credited to
		/// the local player, so the match ends as a local win: 3 wins against a match point of 2.
		/// Otherwise the results are dropped and the quest exits.
		/// </summary>
		protected override void OnAllPlayerDisconnect(bool ok = false)
		{
			if (roundResult.Count > 0 && finalWinner == null)
			{
				roundResult.Clear();
				for (int i = 0; i < maxRound; i++)
				{
					roundResult.Add(i + 1, localPlayer);
				}
				
				ShowRoundResult();
			}
			else
			{
				roundResult.Clear();
				ExitQuest(false);
			}
		}
		
		protected override void OnEndPlayerDie()
		{
			curProcess = GameProcess.WaitEnd;
			wait_endtime = 5;
			StartCoroutine(WaitEndRound());
		}
		
		/// <summary>
		/// 게임 종료 후 승리여부 확인
		/// </summary>
		/// <returns> 승리 여부 </returns>
		protected override bool AmIWinner()
		{
			if (GetMyScore() >= matchPoint)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Ping of the opponent's MatchPlayer, or 0 when there is no opponent or no entry for it.
		/// </summary>
		public int GetEnemyPing()
		{
			if (otherPlayer != null)
			{
				MatchPlayer _matchPlayer = GetMatchPlayer(otherPlayer.photonView.owner);
				if (_matchPlayer != null)
				{
					return _matchPlayer.Ping;
				}
			}
			
			return 0;
		}
	}
}
