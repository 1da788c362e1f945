/*
 * Runs a time-crack scene on top of GameMgr. InitQuest binds scene spawners to the comrade and
 * boss entries of the crack-creation reply, keeps one randomly chosen ballista and spawns the
 * local player with the equipped items. CheckTime counts down once per second on the CrackHUD
 * cached in Start and kills the player when time runs out. Once the process reaches WaitEnd,
 * SuccessQuest runs an end countdown and reports success; FailQuest reports failure. Both replies
 * open a result popup whose close returns to the camp scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
    public class TimeCrackMgr : GameMgr
    {
        protected double my_rank;

        /// <summary>
        /// Set in Start; null when the current PlayerHUD is not a CrackHUD.
        /// </summary>
        private CrackHUD hud;

        /// <summary>
        /// Caches the HUD, which CheckTime updates every tick, before the base start-up runs.
        /// </summary>
        protected override void Start()
        {
            hud = PlayerHUD.Instance as CrackHUD;
            base.Start();
        }

        protected override void InitQuest()
        {
            if (GameCore.IsInitialized)
            {
                limit_time = GameMgr.game_data.LimitTime;
                recovery = GameMgr.game_data.RecoveryPotion;
                revive = GameMgr.game_data.RevivePotion;

                var response = GameMgr.response as BMNet.Res_CreateCrack;

                var spawners = GameObject.FindObjectsOfType<Spawner>();
                var comrade_data = response.comrade_data;
                var boss_data = response.boss_data;

                // Each spawner first looks for an NPC_COMRADE entry and then a TYPE_BOSS entry
                // with its uid; the first match imports its data and is initialized, and goto
                // skips the plain Init. Matched comrade data is also added to companions, and a
                // spawner with no match is initialized without imported data.
                for (int i = 0, len = spawners.Length; i < len; i++)
                {
                    var spawner = spawners[i];

                    for (int j = 0, len2 = comrade_data.Count; j < len2; j++)
                    {
                        var data = comrade_data[j];
                        if (spawner.UID == data.uid && data.spawner_type == BMNet.SpawnerType.NPC_COMRADE)
                        {
                            companions.Add(data.comrade_data);
                            spawner.ImportMapInfo<BMNet.SpawnComradeData>(data);
                            spawner.Init();
                            goto CONTINUE;
                        }
                    }

                    for (int j = 0, len2 = boss_data.Count; j < len2; j++)
                    {
                        var data = boss_data[j];
                        if (spawner.UID == data.uid && data.spawner_type == BMNet.SpawnerType.TYPE_BOSS)
                        {
                            spawner.ImportMapInfo<BMNet.SpawnBossData>(data);
                            spawner.Init();
                            goto CONTINUE;
                        }
                    }

                    spawner.Init();
                CONTINUE:
                    continue;
                }

                // Pick any one.
                BallistaController[] ballistas = GameObject.FindObjectsOfType<BallistaController>();
                int count = ballistas.Length;
                // Random.Range with int arguments excludes the upper bound, so idx runs from 0 to
                // count-1, and every other ballista's parent Picker object is destroyed. Example:
                // with 3 ballistas and idx 1, those at 0 and 2 are removed; with none, the loop
                // does nothing.
                int idx = Random.Range(0, count);                
                
                for (int i = 0; i < count; ++i)
                {
                    if (i != idx)
                    {
                        var picker = ballistas[i].GetComponentInParent<Picker>();
                        GameObject.Destroy(picker.gameObject);
                    }
                }

                var player = Player.Instance;
                if (player != null)
                {
                    player.NewGame();

                    playerSpawner.SetLevel(player.Level);
                    // There is no fixed loadout here; the equipped items are always used.
                    playerSpawner.SetItems(player.InvenMgr.GetEquippedItems());

                    localPlayer = SpawnPlayer(0);

                    if (localPlayer != null)
                    {
                        localPlayer.Reset();

                        var cameraMan = Camera.main.GetComponent<CameraMan>();
                        if (cameraMan != null)
                        {
                            localPlayer.SetCameraMan(cameraMan);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Plays the start animation when quest data exists and starts at once, with no prologue
        /// popup.
        /// </summary>
        protected override void StartQuest()
        {
            if (GameMgr.game_data != null)
            {
                playerSpawner.PlayStartAnimation();
            }

            base.StartQuest();
        }

        /// <summary>
        /// Uses the same per-second countdown as the story quest, but also shows limit_time minus
        /// elapsed_time on the HUD each live tick. Example: with limit 180, the HUD shows 150 after
        /// 30 ticks, and at 180 the player is killed and the loop stops.
        /// </summary>
        protected override System.Collections.IEnumerator CheckTime()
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
                                localPlayer.HP.KillMySelf(Ire.DestructionType.Normal);
                                break;
                            }
                        }
                    }
                    else
                    {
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
        /// Runs while the process is WaitEnd or Pause; a pause freezes the countdown. Each unpaused
        /// second shows a toast with wait_endtime and decrements it, and at zero the result is
        /// reported once and the loop ends. Example: wait_endtime 3 shows 3, 2 and 1, then reports
        /// on the fourth tick. If the process is in neither state on entry, nothing is reported.
        /// </summary>
        protected override System.Collections.IEnumerator SuccessQuest()
        {
            PopupMgr.CancelRevive();
            
            while (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.Pause)
            {
                if (curProcess != GameProcess.Pause)
                {
                    if (wait_endtime != 0)
                    {
                        var format = Util.LocalizedContentsString("EndGameTimer");
                        var toast = string.Format(format, wait_endtime);
                        PlayerHUD.Instance.AddToast(toast);
                    }
                    else
                    {
                        if (GameCore.IsInitialized)
                        {
                            if (curProcess != GameProcess.End)
                            {
                                curProcess = GameProcess.End;
                                
                                List<Achievement> achievements = new List<Achievement>();

					            AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
					            if (achievement_mgr != null)
					            {
						            achievements.AddRange(achievement_mgr.OnEndQuest(recorder, GameMgr.game_data.QuestType, true));
					            }

                                WebController.Instance.SuccessCrack(recorder, achievements, OnSuccessTimeCrack);
                            }
                        }

                        break;
                    }

                    --wait_endtime;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Applies achievement updates, opens the crack-success popup with the raw reply as its
        /// data and runs OnEndQuest(true); closing the popup calls ExitQuest.
        /// </summary>
        void OnSuccessTimeCrack<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();
            
            var response = data as BMNet.Res_SuccessCrack;

            OnSuccess(response.achieve_update_datas);

            PopupMgr.CancelRevive();

            Popup successPopup = PopupMgr.AddPopup(PopupType.CRACKSUCCESS, ExitQuest);
            successPopup.SetData<T>(data);

            OnEndQuest(true);
        }

		/// <summary>
		/// Uses the same revive rule as the story quest: a revive popup while ReviveCount is under
		/// ReviveLimit, otherwise RevivePlayer(false).
		/// </summary>
		protected override void OnEndPlayerDie ()
		{
			if (recorder.ReviveCount < GameMgr.game_data.ReviveLimit)
			{
				var popup = PopupMgr.AddPopup (PopupType.REVIVE, RevivePlayer);
				StopCoroutine (CheckTime ());
				popup.SetData (recorder.DropItems);
			}
			else
			{
				RevivePlayer (false);
			}
		}

        /// <summary>
        /// Reports failure once from Play or WaitEnd after switching to End; only the achievements
        /// are sent, not the recorder.
        /// </summary>
        public override void FailQuest()
        {
            if (GameCore.IsInitialized)
            {
                if (curProcess == GameProcess.Play || curProcess == GameProcess.WaitEnd)
                {
                    curProcess = GameProcess.End;

					List<Achievement> achievements = new List<Achievement>();

					AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null)
					{
						achievements.AddRange(achievement_mgr.OnEndQuest(recorder, GameMgr.game_data.QuestType, false));
					}

					if (enemies.Count > 0)
					{
						WebController.Instance.FailCrack(achievements, OnFailTimeCrack);
					}
					else
					{
						WebController.Instance.FailCrack(achievements, OnFailTimeCrack);
					}
                }
            }
        }

        /// <summary>
        /// Applies achievement updates from the fail reply, opens the crack-fail popup that exits
        /// on close and runs OnEndQuest(false).
        /// </summary>
        void OnFailTimeCrack<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();
            
            var response = data as BMNet.Res_FailCrack;

            OnFail(response.achieve_update_datas);

            PopupMgr.AddPopup(PopupType.CRACKFAIL, ExitQuest);

            OnEndQuest(false);
        }

        /// <summary>
        /// Restores time scale before the base exit and passes is_ok through. With the core
        /// initialized it resets the preset, marks End, clears the static quest data and loads the
        /// camp scene.
        /// </summary>
        public override void ExitQuest(bool is_ok = false)
        {
            Time.timeScale = 1f;
            base.ExitQuest(is_ok);

            if (GameCore.IsInitialized)
            {
                Player.Instance.InvenMgr.preset = -1;
                curProcess = GameProcess.End;
                GameMgr.game_data = null;

                SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
            }
        }
    }
}
