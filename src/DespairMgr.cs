/*
 * Runs a despair quest on top of GameMgr. The DespairData setter builds the shared game_data.
 * InitQuest matches scene spawners against the server's object, monster and comrade lists, and
 * CheckTime counts the time limit in one-second ticks. After a death, a revive popup is offered
 * until the revive limit is reached. Success reloads the package and despair tables before
 * reporting. ExitQuest either requests a new run of the same quest or returns to the camp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
	public class DespairMgr : GameMgr
	{
		private DespairHUD hud;
		
		/// <summary>
		/// This property is write-only. Assigning it replaces the static game_data that InitQuest
		/// and the other handlers read later.
		/// </summary>
		public static SDataDespair DespairData
		{
			set
			{
				game_data = new InGameData(value);
			}
		}

		protected override void Start()
		{
			// The HUD is cast in Start here, not in Awake as in BloodMemoryMgr; it is null if the
			// HUD is not a DespairHUD.
			hud = PlayerHUD.Instance as DespairHUD;
			base.Start();
		}

		protected override void InitQuest()
		{
			if (GameCore.IsInitialized)
			{
				limit_time = game_data.LimitTime;
				recovery = game_data.RecoveryPotion;
				revive = game_data.RevivePotion;
				var res = response as Res_CreateDespair;
				var spawners = FindObjectsOfType<Spawner>();
				foreach (var spawner in spawners)
				{
					bool is_imported = false;
					// Each spawner tries the objects first, then the monsters, then the comrades.
					// The first uid match with the expected type is imported and ends the search.
					foreach (var boss in res.object_data)
					{
						if (spawner.UID == boss.uid
							&& boss.spawner_type == SpawnerType.Object)
						{
							spawner.ImportMapInfo(boss);
							spawner.Init();
							is_imported = true;
							break;
						}
					}
					if (!is_imported)
					{
						foreach (var monster in res.monster_data)
						{
							if (spawner.UID == monster.uid
								&& monster.spawner_type == SpawnerType.Monster)
							{
								spawner.ImportMapInfo(monster);
								spawner.Init();
								is_imported = true;
								break;
							}
						}
					}
					if (!is_imported)
					{
						foreach (var comrade in res.comrade_data)
						{
							// A comrade whose uid matches but whose type is neither Companion nor
							// Corrupt is skipped, and the search goes on.
							if (spawner.UID == comrade.uid)
							{
								if (comrade.spawner_type == SpawnerType.Companion)
								{
									// Companion and corrupt data are also collected in the base
									// lists, besides being imported into the spawner.
									companions.Add(comrade.comrade_data);
									spawner.ImportMapInfo(comrade);
									spawner.Init();
									is_imported = true;
									break;
								}
								else if (comrade.spawner_type == SpawnerType.Corrupt)
								{
									corrupts.Add(comrade.comrade_data);
									spawner.ImportMapInfo(comrade);
									spawner.Init();
									is_imported = true;
									break;
								}
							}
						}
					}

					if (!is_imported)
						spawner.Init();
				}

				var player = Player.Instance;
				if (player != null)
				{
					player.NewGame();
					// Unlike BloodMemoryMgr, the player keeps its own level and equipped items.
					playerSpawner.SetLevel(player.Level);
					playerSpawner.SetItems(player.InvenMgr.GetEquippedItems());
					localPlayer = SpawnPlayer(0);
					if(localPlayer != null)
					{ 
						localPlayer.Reset();

						var man = Camera.main.GetComponent<CameraMan>();
						if (man != null)
						{
							localPlayer.SetCameraMan(man);
						}
					}
				}
			}
		}

		/// <summary>
		/// PlayStartAnimation runs before base.StartQuest when GameCore is not initialized and
		/// after it when it is. Either way it runs once when game_data is set. curTutorial is then
		/// set to End.
		/// </summary>
		protected override void StartQuest()
		{
			if (!GameCore.IsInitialized && game_data != null)
			{
				playerSpawner.PlayStartAnimation();
			}
			base.StartQuest();
			if (GameCore.IsInitialized && game_data != null)
			{
				playerSpawner.PlayStartAnimation();
			}
			curTutorial = InGameTutorial.End;
		}

		protected override void OnStartPlay()
		{
			base.OnStartPlay();
		}

		/// <summary>
		/// Ticks once per WaitForSeconds(1f), adding 1 to elapsed_time and play_time, so limit_time
		/// counts whole ticks. For example, a limit_time of 180 kills a living player on the 180th
		/// tick. The exits are the same as in BloodMemoryMgr.
		/// </summary>
		protected override IEnumerator CheckTime()
		{
			while (true)
			{
				if (curProcess == GameProcess.Play)
				{
					if (localPlayer.HP.IsAlive)
					{
						++elapsed_time;
						++play_time;
						hud.SetRemainTime(limit_time - elapsed_time);
						if (elapsed_time >= limit_time)
						{
							if (localPlayer != null && localPlayer.HP.IsAlive)
							{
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

				yield return new WaitForSeconds(1f);
			}
		}

		/// <summary>
		/// Each bundle in turn is loaded, copied into its manager and unloaded before the result is
		/// reported. There is no wait_endtime countdown here: if the quest is not yet End, it sets
		/// End and sends PlayTime with the achievements.
		/// </summary>
		protected override IEnumerator SuccessQuest()
		{
			string data_key = "package.telrenix";
			yield return ResourcesMgr.LoadAssetBundle(data_key);
			var package = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Package") as SystemData_Package;
			SystemDataMgr.Instance.PackageMgr.Initialize(package.data);
			ResourcesMgr.UnloadAssetBundle(data_key);

			data_key = "despair.telrenix";
			yield return ResourcesMgr.LoadAssetBundle(data_key);
			var despair = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Despair") as SystemData_Despair;
			SystemDataMgr.Instance.DespairMgr.Initialize(despair.data);
			ResourcesMgr.UnloadAssetBundle(data_key);

			PopupMgr.CancelRevive(); // 실패 팝업 떠있을 시 내림
	        if (GameCore.IsInitialized && curProcess != GameProcess.End)
	        {
				curProcess = GameProcess.End;
				var achievements = new List<Achievement>();
				var achievement_mgr = Player.Instance.AchievementMgr;
				if(achievement_mgr != null)
				{ 
					achievements.AddRange(achievement_mgr.OnEndQuest(recorder, QuestType.Despair, true));
				}
				WebController.Instance.RequestSuccessDespair(PlayTime, achievements, OnSuccessDespair);
			}
		}
		
		protected void OnSuccessDespair<T>(T data)
		{
			PlayerHUD.Instance.ClearToast();
			var res = data as Res_SuccessDespair;
			OnSuccess(res.achieve_update_datas);
			PopupMgr.CancelRevive(); // 실패 팝업 떠있을 시 내림
			var popup = PopupMgr.AddPopup(PopupType.DESPAIRSUCCESS, ExitQuest);
	        popup.SetData(data);
			OnEndQuest(true);
		}

		/// <summary>
		/// Offers the revive popup, showing the recorder's drop items, while recorder.ReviveCount
		/// is below game_data.ReviveLimit. Otherwise RevivePlayer(false) is called directly; for
		/// example, with ReviveLimit 2 and ReviveCount 2 no popup appears.
		/// </summary>
		protected override void OnEndPlayerDie()
		{
			if (recorder.ReviveCount < game_data.ReviveLimit)
			{
				var popup = PopupMgr.AddPopup(PopupType.DESPAIRREVIVE, RevivePlayer);
				popup.SetData(recorder.DropItems);
	            StopCoroutine(CheckTime());
			}
			else
			{
				RevivePlayer(false);
			}
	    }

		/// <summary>
		/// Ignored outside Play. The recorder is told of the death first. Without GameCore, the
		/// revive popup is shown with no limit check.
		/// </summary>
		public override void EndPlayerDie()
		{
			if(CurProcess != GameProcess.Play) { return; }
			if(recorder != null){ recorder.OnEndPlayerDie();  }
			if (GameCore.IsInitialized)
			{ 
				OnEndPlayerDie();
			}
			else
			{
				var popup = PopupMgr.AddPopup(PopupType.DESPAIRREVIVE, RevivePlayer);
				popup.SetData(recorder.DropItems);
			}
		}

		/// <summary>
		/// Failure is reported only with GameCore initialized and in Play or WaitEnd. In every
		/// other case the method falls through to ExitQuest with is_ok false.
		/// </summary>
		public override void FailQuest()
		{
			if (GameCore.IsInitialized)
			{
				if (curProcess == GameProcess.Play || curProcess == GameProcess.WaitEnd)
				{
					curProcess = GameProcess.End;
					var achievements = new List<Achievement>();
					var achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null)
					{
						achievements.AddRange(achievement_mgr.OnEndQuest(recorder, QuestType.Despair, false));
					}
					WebController.Instance.RequestFailDespair(achievements, OnFailDespair);
					return;
				}
			}
			ExitQuest();
		}

		/// <summary>
		/// Restores Time.timeScale to 1 after the base exit. With GameCore initialized and is_ok
		/// true, it requests a new despair run for the same index and level, which OnRetryDespair
		/// handles. Otherwise it clears the quest state and loads the camp.
		/// </summary>
		public override void ExitQuest(bool is_ok = false)
		{
			base.ExitQuest(is_ok);
			Time.timeScale = 1f;
			if (GameCore.IsInitialized)
			{
				if (is_ok)
				{
					WebController.Instance.RequestCreateDespair(game_data.Index, (byte)game_data.QuestLevel, OnRetryDespair);
				}
				else
				{
					Player.Instance.InvenMgr.preset = -1;
					curProcess = GameProcess.End;
					response = null;
					game_data = null;
					SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp);
				}
			}
	    }

		/// <summary>
		/// Stores the new create response. If the saved dictionary loads, it sets the preset saved
		/// for this quest index, or -1 when none is saved; if it does not load, the preset is left
		/// as it was. It then fades to black and reloads the game scene by index string, which
		/// SceneMgr routes through the loading scene.
		/// </summary>
		private void OnRetryDespair<T>(T data)
		{
			response = data as Res_CreateDespair;
	        Dictionary<int, int> preset;
	        if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out preset))
	        {
	            if (preset.ContainsKey(game_data.Index))
	            {
	                Player.Instance.InvenMgr.preset = preset[game_data.Index];
	            }
	            else
	            {
	                Player.Instance.InvenMgr.preset = -1;
	            }
	        }
	        hud.FadeOut(1f, 1, Color.black, null);
	        SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Game, game_data.Index.ToString());
		}

		private void OnFailDespair<T>(T data)
		{
			PlayerHUD.Instance.ClearToast();
			var res = data as Res_FailDespair;
			OnFail(res.achieve_update_datas);
			// Unlike the success popup, this popup is given no data.
			var popup = PopupMgr.AddPopup(PopupType.DESPAIRFAIL, ExitQuest);
			OnEndQuest(false);
		}
	}
}
