/*
 * Runs a salvation quest. InitQuest places the comrade from the server's create response at the
 * spawner with the matching UID and spawns the local player. Success, key-mother end, player death
 * and failure each set the process to End, gather end-of-quest achievements and report to
 * WebController. The response callbacks open a result popup whose close calls ExitQuest. ExitQuest
 * then either requests a new salvation with the same target and price and reloads the game scene,
 * or returns to camp.
 */
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
	public class SalvationMgr : GameMgr
	{
		/// <summary>
		/// Built in InitQuest from the comrade's sn and name; ExitQuest sends its sn when retrying.
		/// </summary>
		[HideInInspector]
		public SalvationData target;
		/// <summary>
		/// Sent to CreateSalvation on retry; this class never assigns it.
		/// </summary>
		[HideInInspector]
		public int price;

		protected override void InitQuest ()
		{
			// When GameCore is not initialized, nothing is set up and target stays null.
			if (GameCore.IsInitialized) {
				this.limit_time = GameMgr.game_data.LimitTime;
				this.recovery = GameMgr.game_data.RecoveryPotion;
				this.revive = GameMgr.game_data.RevivePotion;

                // If the response is not a Res_CreateSalvation, the cast gives null and the next
                // line throws a NullReferenceException.
                Res_CreateSalvation res = GameMgr.response as Res_CreateSalvation;
				this.target = new SalvationData { character_sn = res.corrupt_data.comrade_data.character_sn, character_name = res.corrupt_data.comrade_data.character_name };
				// 동료 소환
				var spawners = FindObjectsOfType<Spawner>();
				for (int i = 0, size = spawners.Length; i < size; ++i)
				{
					var sp = spawners[i];

                    var data = res.corrupt_data;
					// Only the spawner whose UID matches gets map info, with the comrade added to
					// companions or corrupts by spawner type. continue skips the plain Init below,
					// so each spawner is initialized exactly once.
					if (sp.UID == data.uid)
					{
						if (data.spawner_type == SpawnerType.CoalitionSpawner)
						{
							companions.Add(data.comrade_data);
							sp.ImportMapInfo(data);
							sp.Init();
							continue;
						}
						else if (data.spawner_type == SpawnerType.CorruptSpawner)
						{
							corrupts.Add(data.comrade_data);
							sp.ImportMapInfo(data);
							sp.Init();
							continue;
						}
					}
					sp.Init();
				}

				var playerData = Player.Instance;
				if (playerData != null)
				{
					// The player is spawned at index 0 with their level and equipped items, and
					// the main camera's CameraMan is attached if there is one.
					playerData.NewGame();
					playerSpawner.SetLevel(playerData.Level);
					playerSpawner.SetItems(playerData.InvenMgr.GetEquippedItems ());
					this.localPlayer = SpawnPlayer(0);
					if (localPlayer != null)
					{
						localPlayer.Reset();
						CameraMan c = Camera.main.GetComponent<CameraMan>();
						if(c != null)
						{
							localPlayer.SetCameraMan(c);
						}
					}
				}
			}
		}

		protected override void StartQuest ()
		{
			if (GameMgr.game_data != null) {
			}
			base.StartQuest ();
		}
		protected override IEnumerator CheckTime ()
		{
			// No time check runs for this quest.
			yield return null;
		}
		protected override IEnumerator SuccessQuest ()
		{
			// After one frame, success is reported only if no ending has run yet. OnKeyMotherEnd
			// shares the same End guard, so whichever runs first reports.
			yield return null;
            if (GameCore.IsInitialized && curProcess != GameProcess.End)
			{
				curProcess = GameProcess.End;

                List<Achievement> achievements = new List<Achievement>();
                AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                if (achievement_mgr != null)
                {
                    achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, true));
                }
				WebController.Instance.SuccessSalvation(recorder, achievements, OnSuccessSalvation);
			}
		}
		protected override void OnKeyMotherEnd()
		{
			if (GameCore.IsInitialized && curProcess != GameProcess.End)
			{
				curProcess = GameProcess.End;

                List<Achievement> achievements = new List<Achievement>();
                AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                if (achievement_mgr != null)
                {
                    achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, true));
                }
                WebController.Instance.SuccessSalvation(recorder, achievements, OnSuccessSalvation);
			}
		}
		protected override void OnEndPlayerDie()
		{
			// Failure is reported without checking curProcess.
			curProcess = GameProcess.End;
            List<Achievement> achievements = new List<Achievement>();
            AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
            if (achievement_mgr != null)
            {
                achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, false));
            }
            WebController.Instance.FailSalvation(achievements, OnFailSalvation);
		}
		public override void FailQuest()
		{
            if (GameCore.IsInitialized)
            {
                // Failure is reported only from Play or WaitEnd, and the state is set to End first
                // so a later call does nothing.
                if (curProcess == GameProcess.Play || curProcess == GameProcess.WaitEnd)
                {
                    curProcess = GameProcess.End;

                    List<Achievement> achievements = new List<Achievement>();
                    AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                    if (achievement_mgr != null)
                    {
                        achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, false));
                    }
                    WebController.Instance.FailSalvation(achievements, OnFailSalvation);
                }
            }
		}
		private void OnSuccessSalvation<T>(T data)
		{
			PlayerHUD.Instance.ClearToast();
			// Closing the popup calls ExitQuest; OnEndQuest(true) runs after the popup is added.
			var res = data as Res_SuccessSalvation;
            OnSuccess(res.achieve_update_datas);
			var popup = PopupMgr.AddPopup(PopupType.SALVATIONSUCCESS, this.ExitQuest);
			popup.SetData(res);
			OnEndQuest(true);
		}
		private void OnFailSalvation<T>(T data)
		{
			PlayerHUD.Instance.ClearToast();
			var res = data as Res_FailSalvation;
            OnFail(res.achieve_update_datas);
			var popup = PopupMgr.AddPopup(PopupType.SALVATIONFAIL, this.ExitQuest);
			popup.SetData(res);
			OnEndQuest(false);
		}

		public override void ExitQuest (bool is_ok = false)
		{
			base.ExitQuest (is_ok);
			// Time.timeScale is set back to 1 after the base exit.
			Time.timeScale = 1;

			if (GameCore.IsInitialized)
			{
				if (is_ok)
				{
					GameMgr.QuestData = SystemDataMgr.Instance.QuestMgr.Find(Util.GetSalvationIndex(), 1);
					// The retry asks for a new salvation with the same quest index, level, price
					// and target character; OnRetrySalvation handles the reply.
					WebController.Instance.CreateSalvation(GameMgr.game_data.Index, GameMgr.game_data.QuestLevel, price, target.character_sn, OnRetrySalvation);
				}
				else
				{
					// Leaving clears the preset, the response and the game data before loading
					// camp.
					Player.Instance.InvenMgr.preset = -1;
					GameMgr.response = null;
					GameMgr.game_data = null;
					SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
				}
			}
		}
		private void OnRetrySalvation<T>(T data)
		{
            // The stored response is what the next InitQuest reads. Achievements are cleared
            // before the game scene reloads with the quest index.
            GameMgr.response = data as Res_CreateSalvation;
            var achievement_mgr = Player.Instance.AchievementMgr;
            if (achievement_mgr != null)
            {
                achievement_mgr.ClearQuest();
            }
            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Game, GameMgr.game_data.Index.ToString());
		}
	}
}
