/*
 * Runs a blood-memory quest on top of GameMgr. It loads the blood-memory table from an asset
 * bundle and sets up spawners and the local player from the server's create response. CheckTime
 * then counts a time limit once per frame. On success, SuccessQuest counts wait_endtime down
 * before reporting; on death, FailQuest reports the loss. Each report path checks curProcess and
 * sets it to End before calling WebController, which keeps a second report from being sent. The
 * result callbacks register ExitQuest as the popup callback; ExitQuest clears the table and
 * returns to the camp scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	public class BloodMemoryMgr : GameMgr
	{
		/// <summary>
		/// Cast from PlayerHUD.Instance in Awake; it is null if the active HUD is not a
		/// BloodMemoryHUD.
		/// </summary>
		private BloodMemoryHUD hud;

		protected override void Awake()
		{
			hud = PlayerHUD.Instance as BloodMemoryHUD;
			base.Awake();
		}

		/// <summary>
		/// Loads the bundle, copies its SystemData_BloodMemory data into BmMgr, then unloads the
		/// bundle. The table stays in BmMgr until Clear runs in ExitQuest or OnDestroy, and
		/// InitQuest reads from it.
		/// </summary>
		protected override IEnumerator LoadAdditiveGameData()
		{
			var data_key = "bloodmemory.telrenix";
			// Waiting on the load is needed before GetAssetBundle can return the table.
			yield return ResourcesMgr.LoadAssetBundle(data_key);
			var bloodmemory = ResourcesMgr.GetAssetBundle(data_key, "SystemData_BloodMemory") as SystemData_BloodMemory;
			SystemDataMgr.Instance.BmMgr.Initialize(bloodmemory.data);
			ResourcesMgr.UnloadAssetBundle(data_key);
		}

		/// <summary>
		/// Does nothing unless GameCore is initialized. It copies the time limit and potion counts
		/// from game_data, then matches every Spawner in the scene against the response's boss
		/// entries.
		/// </summary>
		protected override void InitQuest()
		{
			if (GameCore.IsInitialized)
			{ 
				limit_time = game_data.LimitTime;
				recovery = game_data.RecoveryPotion;
				revive = game_data.RevivePotion;
				var res = response as BMNet.Res_CreateBloodmemory;
				var spawners = FindObjectsOfType<Spawner>();
				foreach (var spawner in spawners)
				{
					bool is_imported = false;
					// A spawner imports map info only from an entry whose uid equals its UID and
					// whose type is BossMonster, and the first match ends the search. Spawners
					// with no match are still initialized, just without imported info.
					foreach (var boss in res.boss_data)
					{
						if (spawner.UID == boss.uid
							&& boss.spawner_type == BMNet.SpawnerType.BossMonster)
						{
							spawner.ImportMapInfo(boss);
							spawner.Init();
							is_imported = true;
							break;
						}
					}

					if (!is_imported)
						spawner.Init();
				}

				var player = Player.Instance;
				if (player != null)
				{
					player.NewGame();
					// The player spawns at the quest's recommended level with the items of the
					// quest's item group, not with its own level or equipment as in DespairMgr.
					playerSpawner.SetLevel(game_data.RecommendLevel);
					// Relies on LoadAdditiveGameData having filled BmMgr for this quest index.
					var inGameData = SystemDataMgr.Instance.BmMgr.Find(game_data.Index);
					playerSpawner.SetItems(SystemDataMgr.Instance.ItemMgr.FindByGroup(inGameData.ItemGroup));
					localPlayer = SpawnPlayer(0);
					if (localPlayer != null)
					{
						localPlayer.Reset();

						var man = Camera.main.GetComponent<CameraMan>();
						if (man != null)
						{
							localPlayer.SetCameraMan(man);
						}
					}
				}
				// Rankers from the response are set even when Player.Instance is null.
				hud.SetBMRankers(res.ranks);
			}
		}

		protected override void StartQuest()
		{
			if (game_data != null)
			{
				playerSpawner.PlayStartAnimation();
			}
			base.StartQuest();
		}

		/// <summary>
		/// Loops once per frame and adds Time.deltaTime, so limit_time is in seconds. For example,
		/// a limit_time of 300 at 60 fps is reached after about 18000 frames. The loop exits on
		/// death, on WaitEnd or End, or after killing the player at the limit. In other states,
		/// such as Pause, it keeps looping without counting.
		/// </summary>
		protected override IEnumerator CheckTime()
		{
			while (true)
			{
				if (curProcess == GameProcess.Play)
				{
					if (localPlayer.HP.IsAlive)
					{
						float delta_time = Time.deltaTime;
						elapsed_time += delta_time;
						play_time += delta_time;
						hud.SetRemainTime(limit_time - elapsed_time);
						hud.SetMyRecord(elapsed_time);
						if (elapsed_time >= limit_time)
						{
							if (localPlayer != null && localPlayer.HP.IsAlive)
							{
								// A time-out kills the player with KillMySelf instead of ending
								// the quest directly, and then leaves the loop.
								localPlayer.HP.KillMySelf(DestructionType.Normal);
								break;
							}
						}
					}
					else
						break;
				}
				else if (curProcess == GameProcess.WaitEnd ||
					     curProcess == GameProcess.End)
					 break;

				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// While in WaitEnd, counts wait_endtime down once per second, showing a toast with the
		/// remaining value each tick. Pause holds the count without leaving the loop. For example,
		/// wait_endtime 3 shows 3, 2, 1, then at 0 sets End and sends the result. If curProcess
		/// leaves WaitEnd and Pause first, nothing is sent.
		/// </summary>
		protected override IEnumerator SuccessQuest()
		{
	        PopupMgr.CancelRevive();
	        while(curProcess == GameProcess.WaitEnd || curProcess == GameProcess.Pause)
	        {
	            if(curProcess != GameProcess.Pause)
	            {
	                if(wait_endtime != 0)
	                {
	                    string format = Util.LocalizedContentsString("EndGameTimer");
	                    string toast = string.Format(format, wait_endtime);
	                    PlayerHUD.Instance.AddToast(toast);
	                }
	                else
	                {
						// The End check keeps a report from being sent when FailQuest has already
						// ended the quest.
						if (GameCore.IsInitialized && curProcess != GameProcess.End)
						{
							curProcess = GameProcess.End;
							var achievements = new List<Achievement>();
							var achievement_mgr = Player.Instance.AchievementMgr;
							if (achievement_mgr != null)
							{
								// The third argument is true here for success and false in
								// FailQuest.
								achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, true));
							}
							WebController.Instance.SuccessBM(recorder, achievements, elapsed_time, OnSuccessBloodMemory);
						}
						break;
	                }
	                --wait_endtime;
	            }
	            yield return new WaitForSeconds(1f);
	        }
			
		}

		/// <summary>
		/// Callback for SuccessBM. It casts the response to read the achievement updates, then
		/// opens the success popup with ExitQuest as its callback and the raw response as its data.
		/// </summary>
		private void OnSuccessBloodMemory<T>(T data)
		{
			PlayerHUD.Instance.ClearToast();
			var res = data as BMNet.Res_SuccessBloodmemory;
			OnSuccess(res.achieve_update_datas);
	        PopupMgr.CancelRevive();
	        var popup = PopupMgr.AddPopup(PopupType.BLOODMEMORYSUCCESS, ExitQuest);
	        popup.SetData(data);
			OnEndQuest(true);
		}

		protected override void OnEndPlayerDie()
		{
			FailQuest();
		}

		/// <summary>
		/// Acts only in Play or WaitEnd, so a fail after success has set End is ignored. Unlike
		/// SuccessBM, FailBM is not given the recorder.
		/// </summary>
		public override void FailQuest()
		{
			if (GameCore.IsInitialized)
			{ 
				if (curProcess == GameProcess.Play || curProcess == GameProcess.WaitEnd)
				{
					curProcess = GameProcess.End;
					var achievements = new System.Collections.Generic.List<Achievement>();
					var achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null)
					{
						achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, false));
					}
					WebController.Instance.FailBM(achievements, elapsed_time, OnFailBloodMemory);
				}
			}
		}

		private void OnFailBloodMemory<T>(T data)
		{
			PlayerHUD.Instance.ClearToast();
			// The fail popup gets game_data instead of the server response.
			var popup = PopupMgr.AddPopup(PopupType.BLOODMEMORYFAIL, ExitQuest);
			popup.SetData(game_data);
			OnEndQuest(false);
		}

		/// <summary>
		/// is_ok is not used here, and the base always receives false. BmMgr is cleared first;
		/// then, with GameCore initialized, the preset goes back to -1, and response and game_data
		/// are dropped before the camp scene loads.
		/// </summary>
		public override void ExitQuest(bool is_ok = false)
		{
	        SystemDataMgr.Instance.BmMgr.Clear();
	        base.ExitQuest(false);
			if (GameCore.IsInitialized)
			{
				Player.Instance.InvenMgr.preset = -1;
				curProcess = GameProcess.End;
				response = null;
				game_data = null;
				SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp);
			}
	    }

		protected override void OnDestroy()
		{
			// Clears the table also when this object is destroyed without going through ExitQuest.
			SystemDataMgr.Instance.BmMgr.Clear();
			base.OnDestroy();
		}
	}
}
