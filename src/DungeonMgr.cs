/*
 * Runs a dungeon quest that may be a chain of several dungeons played one after another in the
 * game scene. InitQuest matches scene spawners to the current link's entry in the stored
 * Res_CreateDungeon response, spawns the player and restores carried-over progress. CheckTime
 * counts the time limit down once a second. SuccessQuest then either moves to the next link,
 * through NextDungeon and a scene reload, or reports the final success to the server. The static
 * dungeon_data and dungeon_queue, together with the stored response, outlive scene loads and pick
 * the dungeon entry, while an ES2 save carries run progress between links.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	public class DungeonMgr : GameMgr
	{
		/// <summary>
		/// ES2 save key for drop items, revive and death counts, potion stock and HP. OnNextDungeon
		/// writes it before reloading the scene, RestoreDungeonData reads it, and ExitQuest and
		/// OnCreateDungeon delete it so a new run starts from the quest data's values.
		/// </summary>
		private const string savefile = "DUNGEONBACKUP";

		public static SDataDungeon	dungeon_data;
		/// <summary>
		/// Quest indices still to play in the chain. The current quest has already been dequeued,
		/// so Count is the number of links left after this one.
		/// </summary>
		public static Queue<int>	dungeon_queue;

		private DungeonHUD	hud;

		protected override void Start ()
		{
			hud = PlayerHUD.Instance as DungeonHUD;

			base.Start ();
		}

		protected override void InitQuest ()
		{
			if (GameCore.IsInitialized) {
				limit_time		= game_data.LimitTime;

				Res_CreateDungeon res = response as Res_CreateDungeon;
				// The current link's entry is counted from the end of the response. With three
				// dungeonData entries and two indices queued, the index is 3-2-1=0 for the first
				// link, then 1, and then 2 once the queue is empty.
				DungeonInfoData info = res.dungeonData[res.dungeonData.Count - dungeon_queue.Count - 1];

				Spawner[] spawners = FindObjectsOfType<Spawner>();

				int count = spawners.Length;
				for (int i=0; i<count; ++i)
				{
					Spawner spawner = spawners [i];
					bool imported = false;

					int item_count = info.item_data.Count;
					// Each spawner is checked against the item, object, monster and boss lists in
					// that order. The first entry whose uid and spawner type both match is
					// imported, and the !imported guard stops every later search for that spawner.
					for (int j=0; j<item_count && !imported; ++j)
					{
						SpawnItemBoxData item = info.item_data [j];
						if (spawner.UID == item.uid && item.spawner_type == SpawnerType.ItemBox)
						{
							spawner.ImportMapInfo<SpawnItemBoxData> (item);
							spawner.Init ();
							imported = true;
						}
					}

					int object_count = info.object_data.Count;
					for (int j=0; j<object_count && !imported; ++j)
					{
						SpawnObjectData obj = info.object_data [j];
						if (spawner.UID == obj.uid && obj.spawner_type == SpawnerType.RandomObject)
						{
							spawner.ImportMapInfo<SpawnObjectData> (obj);
							spawner.Init ();
							imported = true;
						}
					}

					int monster_count = info.monster_data.Count;
					for (int j=0; j<monster_count && !imported; ++j)
					{
						SpawnMonsterData monster = info.monster_data [j];
						if (spawner.UID == monster.uid && monster.spawner_type == SpawnerType.Monster)
						{
							spawner.ImportMapInfo<SpawnMonsterData> (monster);
							spawner.Init ();
							imported = true;
						}
					}

					int boss_count = info.boss_data.Count;
					for (int j=0; j<boss_count && !imported; ++j)
					{
						SpawnBossData boss = info.boss_data [j];
						if (spawner.UID == boss.uid && boss.spawner_type == SpawnerType.Boss)
						{
							spawner.ImportMapInfo<SpawnBossData> (boss);
							spawner.Init ();
							imported = true;
						}
					}

					// Spawners with no matching entry are still initialised, only without imported
					// map data.
					if (!imported)
						spawner.Init ();
				}

				Player player = Player.Instance;
				if (player != null)
				{
					player.NewGame ();

					playerSpawner.SetLevel (player.Level);
					playerSpawner.SetItems (player.InvenMgr.GetEquippedItems ());

					localPlayer = SpawnPlayer (0);
					if (localPlayer != null)
					{
						CameraMan cameraMan = Camera.main.GetComponent<CameraMan> ();
						if (cameraMan != null)
						{
							localPlayer.SetCameraMan (cameraMan);
						}
					}
				}

				// Restoring before Reset puts the backup HP and extra-life values on the player
				// before Reset is called.
				RestoreDungeonData ();
				localPlayer.Reset ();
			}
		}
		protected override void StartQuest ()
		{
			// Outside an initialised core the start animation plays before base.StartQuest; inside
			// one it plays after it.
			if (!GameCore.IsInitialized && game_data != null)
				playerSpawner.PlayStartAnimation ();

			base.StartQuest ();

			if (GameCore.IsInitialized && game_data != null)
				playerSpawner.PlayStartAnimation ();
		}
		protected override void OnStartPlay ()
		{
			curProcess = GameProcess.Play;

			if (GameCore.IsInitialized) {
				StartCoroutine (CheckTime ());
			}

			// Enable Grayscale Effect
			GrayscaleEffect e = Camera.main.GetComponent<GrayscaleEffect> ();
			if (e != null) {
				e.StartFade ();
			}

			AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
			if (achievement_mgr != null) {
				achievement_mgr.OnStartPlay ();
			}

			if (game_data != null && game_data.QuestType != QuestType.OneWay)
				StartCoroutine (hud.PlayTitle ());
		}
		/// <summary>
		/// Ticks once a second only while in Play with a living player, so Pause freezes the timer
		/// without ending it. The loop ends on death, WaitEnd or End, or when the limit runs out.
		/// </summary>
		protected override IEnumerator CheckTime ()
		{
			while (true) {
				if (curProcess == GameProcess.Play) {
					if (localPlayer.HP.IsAlive) {
						++elapsed_time;
						++play_time;

						hud.SetRemainTime (limit_time - elapsed_time);
						// With a limit of 300 and 299 seconds elapsed, the next tick shows 0
						// remaining and kills the player, which ends the timer.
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

			// 연계퀘스트 중
			if (GameCore.IsInitialized && dungeon_queue != null && dungeon_queue.Count > 0) {
				// Three-second countdown before the next link. While paused the counter does not
				// move. When it reaches 0 the state is set to End before NextDungeon, so the chain
				// advances only once.
				wait_endtime = 3;
				while (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.Pause) {
					if (curProcess != GameProcess.Pause) {
						if (wait_endtime == 0) {
							if (curProcess != GameProcess.End) {
								curProcess = GameProcess.End;
								NextDungeon ();
							}
							break;
						}
						--wait_endtime;
					}
					yield return new WaitForSeconds (1f);
				}
			} else {
				// Shows a toast for 5, 4, 3, 2 and 1 on successive seconds. On the pass that finds
				// 0, the success is sent once and the loop ends.
				wait_endtime = 5;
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
								WebController.Instance.SuccessDungeon (recorder, achievements, OnSuccessDungeon);
							}
							break;
						}
						--wait_endtime;
					}
					yield return new WaitForSeconds (1f);
				}
			}
		}

		private void NextDungeon ()
		{
			if (GameCore.IsInitialized) {
				if (dungeon_queue != null && dungeon_queue.Count > 0) {
					int quest_index = dungeon_queue.Dequeue ();
					// eco is read before QuestData is reassigned and written back afterwards, so
					// the flag carries over to the next quest's game_data.
					bool eco = game_data.eco;
					QuestData = SystemDataMgr.Instance.QuestMgr.Find (quest_index, Util.GetDungeonGrade ());
					game_data.eco = eco;
					List<Achievement> achievements = new List<Achievement> ();
					AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null) {
						achievements.AddRange (achievement_mgr.OnEndQuest (recorder, QuestType.TeamDungeon, true));
					}
					WebController.Instance.SendAchievements (achievements, OnNextDungeon);
				} else {
					List<Achievement> achievements = new List<Achievement> ();
					AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null) {
						achievements.AddRange (achievement_mgr.OnEndQuest (recorder, game_data.QuestType, true));
					}
					WebController.Instance.SuccessDungeon (recorder, achievements, OnSuccessDungeon);
				}
			}
		}

		private void OnNextDungeon <T>(T data)
		{
			Res_UpdateAchieve res = data as Res_UpdateAchieve;
			WebController.Instance.UpdateDailyAchievement (res.achieves);

			BackupDungeonData ();

			SystemDataMgr.Instance.PlayerActionMgr.Clear ();
			SystemDataMgr.Instance.PlayerAffectMgr.Clear ();
			SystemDataMgr.Instance.MonsterActionMgr.Clear ();
			SystemDataMgr.Instance.MonsterAffectMgr.Clear ();

			AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
			if (achievement_mgr != null) {
				achievement_mgr.ClearQuest ();
			}

			// The scene reload in GoToNext runs only when the fade finishes. The response is left
			// untouched, so the next InitQuest picks the following dungeonData entry.
			StartCoroutine (PlayerHUD.Instance.FadeOut (4f, 1f, Color.black, GoToNext));
		}

		private void GoToNext ()
		{
			hud.FadeOut (1f, 1f, Color.black);
			SceneMgr.Instance.LoadScene (SCENE_ID.Scene_Game, game_data.Index.ToString ());
		}

		protected void OnSuccessDungeon <T>(T data)
		{
			PlayerHUD.Instance.ClearToast ();
			Res_SuccessDungeon res = data as Res_SuccessDungeon;
			OnSuccess (res.achieve_update_datas);

			// Cancel revive progress;
			PopupMgr.CancelRevive ();
			// Closing the success popup calls ExitQuest with the popup's result, which can start
			// another run.
			Popup popup = PopupMgr.AddPopup (PopupType.DUNGEONSUCCESS, ExitQuest);
			popup.SetData (data);

			OnEndQuest (true);
		}

		protected override void OnEndPlayerDie ()
		{
			// While revives used stay below the limit, the player is offered a revive popup
			// listing the drop items. Otherwise RevivePlayer(false) handles the death directly.
			if (recorder.ReviveCount < game_data.ReviveLimit) {
				Popup popup = PopupMgr.AddPopup (PopupType.DUNGEONREVIVE, RevivePlayer);
				popup.SetData<List<ItemData>> (recorder.DropItems);
				StopCoroutine (CheckTime ());
			} else {
				RevivePlayer (false);
			}
		}

		public override void FailQuest ()
		{
			if (GameCore.IsInitialized) {
				// The server is told only once, from Play or WaitEnd, and the state becomes End
				// before the request. In every other case, including an uninitialised core, the
				// quest just exits.
				if (curProcess == GameProcess.Play || curProcess == GameProcess.WaitEnd) {
					curProcess = GameProcess.End;
					List<Achievement> achievements = new List<Achievement> ();
					AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null) {
						achievements.AddRange (achievement_mgr.OnEndQuest (recorder, QuestType.TeamDungeon, false));
					}
					WebController.Instance.FailDungeon (achievements, OnFailDungeon);
					return;
				}
			}
			ExitQuest ();
		}
		private void OnFailDungeon <T>(T data)
		{
			PlayerHUD.Instance.ClearToast ();
			Res_FailDungeon res = data as Res_FailDungeon;
			OnFail (res.achieve_update_datas);
			PopupMgr.AddPopup (PopupType.DUNGEONFAIL, ExitQuest);
			OnEndQuest (false);
		}

		public override void ExitQuest (bool is_ok = false)
		{
			base.ExitQuest (false);

			if (GameCore.IsInitialized) {
				if (is_ok) {
					// A rerun needs at least one of item 97400 in the inventory. With none, this
					// turns into a normal exit.
					if (Player.Instance.InvenMgr.GetOwnItemCount (97400) == 0) {
						ExitQuest (false);
					} else {
						// Rebuilds the queue from the dungeon's full quest list and dequeues the
						// first entry as the current quest before asking the server for a new
						// dungeon.
						dungeon_queue = new Queue<int> (dungeon_data.QuestIndex);
						QuestData = SystemDataMgr.Instance.QuestMgr.Find (dungeon_queue.Dequeue (), Util.GetDungeonGrade ());
						WebController.Instance.CreateDungeon (dungeon_data.Index, Util.GetDungeonGrade (), TradeType.CreateDungeon, OnCreateDungeon);
					}
				} else {
					// A normal exit clears the preset, the response, the static dungeon state and
					// the backup save before loading the camp.
					Player.Instance.InvenMgr.preset = -1;
					curProcess = GameProcess.End;
					response = null;
					dungeon_data = null;
					game_data = null;
					dungeon_queue.Clear ();
					dungeon_queue = null;
					if (ES2.Exists (savefile)) {
						ES2.Delete (savefile);
					}

					SceneMgr.Instance.LoadScene (SCENE_ID.Scene_Camp, true);
				}
			}
		}

		private void OnCreateDungeon <T>(T data)
		{
			Res_CreateDungeon res = data as Res_CreateDungeon;
			// A fresh dungeon drops any backup, so the first link starts from the quest data's
			// potions and HP.
			if (ES2.Exists (savefile)) {
				ES2.Delete (savefile);
			}
			response = res;
			hud.FadeOut (1f, 1f, Color.black);
			SceneMgr.Instance.LoadScene (SCENE_ID.Scene_Game, game_data.Index.ToString ());
		}

		private void RestoreDungeonData ()
		{
			// Values are read under the same keys BackupDungeonData wrote.
			if (ES2.Exists (savefile)) {
				ES2Reader reader = ES2Reader.Create (savefile);
				recorder.PickupDropItems (reader.ReadList<ItemData> ("DROPITEM").ToArray ());
				recorder.ReviveCount = reader.Read<int> ("REVIVECOUNT");
				recorder.DeathCount = reader.Read<int> ("DEATHCOUNT");
				recovery = reader.Read<int> ("RECOVERY");
				revive = reader.Read<int> ("REVIVE");

				localPlayer.backupHP = reader.Read<float> ("HP");
				localPlayer.backupLife = reader.Read<float> ("EXTRALIFE");
				reader.Dispose ();
			} else if (GameCore.IsInitialized) {
				// Without a backup, potion stock comes from the quest data and both HP backups are
				// zeroed.
				recovery = game_data.RecoveryPotion;
				revive = game_data.RevivePotion;
				localPlayer.backupHP = 0f;
				localPlayer.backupLife = 0f;
			}
		}

		private void BackupDungeonData ()
		{
			ES2Writer writer = ES2Writer.Create (savefile);
			writer.Write<ItemData> (Recorder.DropItems, "DROPITEM");
			writer.Write<int> (Recorder.ReviveCount, "REVIVECOUNT");
			writer.Write<int> (Recorder.DeathCount, "DEATHCOUNT");
			writer.Write<int> (Recovery, "RECOVERY");
			writer.Write<int> (Revive, "REVIVE");

			writer.Write<float> (LocalPlayer.HP.health, "HP");
			writer.Write<float> (LocalPlayer.HP.ExtraLife, "EXTRALIFE");
			writer.Save ();
			writer.Dispose ();
		}
	}
}
