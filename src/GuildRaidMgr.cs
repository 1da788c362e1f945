/*
 * Runs a guild raid against a server-created boss. InitQuest matches scene spawners to the
 * Res_GuildRaidBossCreate comrade and boss entries, keeps one ballista chosen at random and spawns
 * and resets the player. CheckTime counts the limit down each second. SuccessQuest and FailQuest
 * both report through FinishRaid, and their handlers show a result popup whose close calls
 * ExitQuest, which returns to camp. Raid data reaches the quest only through the static
 * GuildRaidData setter, which replaces game_data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
	using BMNet;

	public class GuildRaidMgr : GameMgr
	{
		public static SDataGuildRaid GuildRaidData
		{
			// Each assignment builds a new InGameData, replacing whatever game_data held.
			set { game_data = new InGameData (value); }
		}
		private GuildRaidHUD	hud;

		protected override void Start ()
		{
			hud = PlayerHUD.Instance as GuildRaidHUD;

			base.Start ();
		}

		protected override void InitQuest ()
		{
			if (GameCore.IsInitialized) {
				limit_time		= game_data.LimitTime;

				recovery		= game_data.RecoveryPotion;
				revive			= game_data.RevivePotion;

				Res_GuildRaidBossCreate response = GameMgr.response as Res_GuildRaidBossCreate;

				Spawner[] spawners = FindObjectsOfType<Spawner>();

				int count = spawners.Length;
				for (int i=0; i<count; ++i) {
					Spawner spawner = spawners [i];
					bool imported = false;

					int comrade_count = response.comrade_data.Count;
					// Comrades are tried before bosses. A matching comrade is also added to
					// companions before its spawner is initialised, and the first match ends the
					// search for that spawner.
					for (int j=0; j<comrade_count && !imported; ++j)
					{
						SpawnComradeData comrade = response.comrade_data [j];
						if (spawner.UID == comrade.uid && comrade.spawner_type == SpawnerType.Comrade)
						{
							companions.Add(comrade.comrade_data);
							spawner.ImportMapInfo<SpawnComradeData> (comrade);
							spawner.Init();
							imported = true;
						}
					}

					int boss_count = response.boss_data.Count;
					for (int j=0; j<boss_count && !imported; ++j)
					{
						SpawnBossData boss = response.boss_data [j];
						if (spawner.UID == boss.uid && boss.spawner_type == SpawnerType.Boss)
						{
							spawner.ImportMapInfo<SpawnBossData> (boss);
							spawner.Init ();
							imported = true;
						}
					}

					// Unmatched spawners are still initialised, only without imported data.
					if (!imported)
						spawner.Init ();
				}

				BallistaController[] ballistae = FindObjectsOfType<BallistaController> ();
				int b_count = ballistae.Length;
				// Random.Range with ints excludes its upper bound, so id is a valid index. With
				// three ballistae, the two not picked have their parent Picker objects destroyed.
				// With none, the loop does nothing.
				int id = Random.Range (0, b_count);
				for (int i = 0; i < b_count; ++i) {
					if (i != id) {
						Picker picker = ballistae [i].GetComponentInParent<Picker> ();
						GameObject.Destroy (picker.gameObject);
					}
				}

				Player player = Player.Instance;
				if (player != null)
				{
					player.NewGame ();

					playerSpawner.SetLevel (player.Level);
					playerSpawner.SetItems (player.InvenMgr.GetEquippedItems ());

                    localPlayer = SpawnPlayer(0);
					if (localPlayer != null)
					{
						// Reset runs right after spawning, because this quest has no carried-over
						// HP to restore.
						localPlayer.Reset();

						CameraMan cameraMan = Camera.main.GetComponent<CameraMan> ();
						if (cameraMan != null)
						{
							localPlayer.SetCameraMan (cameraMan);
						}
					}
				}
			}
		}

		protected override void StartQuest ()
		{
			if (GameMgr.game_data != null)
				playerSpawner.PlayStartAnimation ();

			base.StartQuest ();
		}

		/// <summary>
		/// One-second timer that runs only in Play with a living player. When elapsed_time reaches
		/// limit_time the player is killed and the loop ends.
		/// </summary>
		protected override IEnumerator CheckTime ()
		{
			while (true) {
				if (curProcess == GameProcess.Play) {
					if (localPlayer.HP.IsAlive) {
						++elapsed_time;
						++play_time;

						hud.SetRemainTime (limit_time - elapsed_time);
						if (elapsed_time >= limit_time) {
							if (localPlayer != null && localPlayer.HP.IsAlive) {
								localPlayer.HP.KillMySelf ();
								break;
							}
						}
					} else {
						break;
					}
				} else if (curProcess == GameProcess.WaitEnd) {
					break;
				} else if (curProcess == GameProcess.End) {
					break;
				}
				yield return new WaitForSeconds (1f);
			}
		}

		protected override IEnumerator SuccessQuest ()
		{
			// Cancel revive progress;
			PopupMgr.CancelRevive ();

			// Counts down from the current value of wait_endtime, showing a toast each second and
			// freezing while paused. At 0 the state becomes End before FinishRaid, so the result
			// is sent once.
			while (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.Pause) {
				if (curProcess != GameProcess.Pause) {
					if (wait_endtime != 0) {
						string localized = Util.LocalizedContentsString ("EndGameTimer");
						string toast = string.Format (localized, wait_endtime);
						PlayerHUD.Instance.AddToast (toast);
					} else {
						if (GameCore.IsInitialized && curProcess != GameProcess.End) {
							curProcess = GameProcess.End;
							List<Achievement> achievements = new List<Achievement> ();
							AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
							if (achievement_mgr != null) {
								achievements.AddRange (achievement_mgr.OnEndQuest (recorder, game_data.QuestType, true));
							}
							WebController.Instance.FinishRaid (recorder, achievements, OnSuccessRaid);
						}
						break;
					}
					--wait_endtime;
				}
				yield return new WaitForSeconds (1f);
			}
        }

		private void OnSuccessRaid <T>(T data)
		{
			PlayerHUD.Instance.ClearToast ();
			Res_GuildRaidBossFinish res = data as Res_GuildRaidBossFinish;
			OnSuccess (res.achieve_update_datas);

			// Cancel revive progress;
			PopupMgr.CancelRevive ();
			Popup popup = PopupMgr.AddPopup (PopupType.GUILDRAIDSUCCESS, ExitQuest);
			popup.SetData (data);

			OnEndQuest (true);
		}

		protected override void OnEndPlayerDie ()
		{
			// Below the revive limit a revive popup is shown with the drop items; otherwise the
			// death is handled without a revive.
			if (recorder.ReviveCount < game_data.ReviveLimit) {
				Popup popup = PopupMgr.AddPopup (PopupType.REVIVE, RevivePlayer);
				StopCoroutine (CheckTime ());
				popup.SetData<List<ItemData>> (recorder.DropItems);
			} else {
				RevivePlayer (false);
			}
		}

		public override void FailQuest ()
		{
			if (GameCore.IsInitialized) {
				// Only Play or WaitEnd sends a failure. Any other state, or an uninitialised core,
				// leaves this call with no effect.
				if (curProcess == GameProcess.Play || curProcess == GameProcess.WaitEnd) {
					curProcess = GameProcess.End;
					List<Achievement> achievements = new List<Achievement> ();
					AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null) {
						achievements.AddRange (achievement_mgr.OnEndQuest (recorder, game_data.QuestType, false));
					}
					WebController.Instance.FinishRaid (recorder, achievements, OnFailRaid);
				}
			}
		}

		private void OnFailRaid <T>(T data)
		{
			PlayerHUD.Instance.ClearToast ();
			Res_GuildRaidBossFinish res = data as Res_GuildRaidBossFinish;
			OnFail (res.achieve_update_datas);
			Popup popup = PopupMgr.AddPopup (PopupType.GUILDRAIDFAIL, ExitQuest);
			popup.SetData (res);
			OnEndQuest (false);
		}

		public override void ExitQuest (bool is_ok = false)
		{
			// The time scale is restored to normal before leaving the raid.
			Time.timeScale = 1f;
			base.ExitQuest (is_ok);

			if (GameCore.IsInitialized) {
				Player.Instance.InvenMgr.preset = -1;
				curProcess = GameProcess.End;
				game_data = null;
				SceneMgr.Instance.LoadScene (SCENE_ID.Scene_Camp, true);
			}
		}
	}
}
