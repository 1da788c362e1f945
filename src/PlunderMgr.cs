/*
 * Runs a plunder session on top of GameMgr. It loads expedition data from an asset bundle,
 * restores only comrade and object spawners from the plunder creation response, and spawns the
 * local player. When time runs out it moves to WaitEnd and fades to black before failing. Success
 * comes through SuccessQuest or OnKeyMotherEnd, and only the first call reaches the server. A dead
 * player respawns after a ten-second countdown with a death debuff, and every exit clears
 * expedition and achievement quest state and returns to camp.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BMNet;

namespace Ire
{
    public class PlunderMgr : GameMgr
    {
        /// <summary>
        /// Both transforms must be set for the observer camera on death; if either is missing, the
        /// camera and HUD observe mode are left alone.
        /// </summary>
        public Transform lineCamera_Start;
        public Transform lineCamera_End;

        /// <summary>
        /// Kill and death counter pair, both starting at 0.
        /// </summary>
        public class KillDeath
        {
            public int kill = 0;
            public int death = 0;
        }

        PlunderHUD hud = null;

        protected override void Start()
        {
            hud = PlayerHUD.Instance as PlunderHUD;

            base.Start();
        }

        /// <summary>
        /// Waits for the bundle to load, initializes ExpeditionMgr from its SystemData_Expedition
        /// asset, then unloads the bundle once the data has been handed over.
        /// </summary>
        protected override IEnumerator LoadAdditiveGameData()
        {
            #region Expedition
            {
                const string data_key = "expedition.10birds";
                yield return ResourcesMgr.LoadAssetBundle(data_key);
                SystemData_Expedition expedition = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Expedition") as SystemData_Expedition;

                SystemDataMgr.Instance.ExpeditionMgr.Initialize(expedition.data);

                ResourcesMgr.UnloadAssetBundle(data_key);
            }
            #endregion Exptidion
        }

        /// <summary>
        /// Same setup as the normal quest, except that no potion counts are read and spawners are
        /// matched against the plunder response.
        /// </summary>
        protected override void InitQuest()
        {
            if (GameCore.IsInitialized == true)
            {
                limit_time = game_data.LimitTime;

                Res_PlunderCreate _response = response as Res_PlunderCreate;

                Spawner[] spawners = GameObject.FindObjectsOfType<Spawner>();
                for (int i = 0, max = spawners.Length; i < max; ++i)
                {
                    Spawner spawner = spawners[i];

                    if (ImportSpawnData(spawner, _response) == false)
                        spawner.Init();
                }

                // player
                Player player = Player.Instance;
                if (player != null)
                {
                    player.NewGame();
                    playerSpawner.SetLevel(player.Level);
                    playerSpawner.SetItems(player.InvenMgr.GetEquippedItems());

                    localPlayer = SpawnPlayer(0);

                    if (localPlayer != null)
                    {
                        localPlayer.Reset();
                        CameraMan cameraMan =Camera.main.GetComponent<CameraMan>();
                        if (cameraMan != null)
                            localPlayer.SetCameraMan(cameraMan);
                    }
                }
            }
		}

        /// <summary>
        /// Checks comrade entries before object entries and returns at the first match. There is no
        /// item-box or monster matching here, so such spawners fall back to a plain Init in
        /// InitQuest.
        /// </summary>
        bool ImportSpawnData(Spawner spawner, Res_PlunderCreate _response)
        {
            // Companion & Corrupt
            for (int j = 0; j < _response.comrade_data.Count; ++j)
            {
                SpawnComradeData data = _response.comrade_data[j];
                if (spawner.UID == data.uid)
                {
                    if (data.spawner_type == SpawnerType.Companion)
                    {
                        companions.Add(data.comrade_data);

                        spawner.ImportMapInfo<SpawnComradeData>(data);
                        spawner.Init();

                        return true;
                    }
                    else if (data.spawner_type == SpawnerType.Corrupt)
                    {
                        corrupts.Add(data.comrade_data);

                        spawner.ImportMapInfo<SpawnComradeData>(data);
                        spawner.Init();

                        return true;
                    }
                }
            }

            // Object
            for (int j = 0; j < _response.object_data.Count; ++j)
            {
                SpawnObjectData data = _response.object_data[j];
                if (spawner.UID == data.uid && data.spawner_type == SpawnerType.Object)
                {
                    // Spawn
                    spawner.ImportMapInfo<SpawnObjectData>(data);
                    spawner.Init();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the normal quest, time counts whether or not the player is alive, so it keeps
        /// running through the respawn wait. At the limit the process goes to WaitEnd and a fade to
        /// black starts with FailQuest passed to it; the next pass sees WaitEnd and stops. For
        /// example, with limit 180, the tick that brings elapsed_time to 180 shows 0 and starts the
        /// fade.
        /// </summary>
        protected override IEnumerator CheckTime()
        {
            while (true)
            {
                if (curProcess == GameProcess.Play)
                {
                    ++elapsed_time;
                    ++play_time;

                    hud.SetRemainTime(limit_time - elapsed_time);

                    if (elapsed_time >= limit_time)
                    {
                        // 시간종료 프로세스
                        curProcess = GameProcess.WaitEnd;
                        StartCoroutine(PlayerHUD.Instance.FadeOut(2f, 0.8f, Color.black, FailQuest));
                    }
                }
                else if (curProcess == GameProcess.WaitEnd)
                {
                    yield break;
                }
                else if (curProcess == GameProcess.End)
                    yield break;

                yield return new WaitForSeconds(1f);
            }
        }

        protected override void StartQuest()
        {
            base.StartQuest();
        }

        /// <summary>
        /// Reports success at once, with no end countdown. Setting End first means a later
        /// SuccessQuest or OnKeyMotherEnd call finds End and sends nothing.
        /// </summary>
        protected override IEnumerator SuccessQuest()
        {
            if (GameCore.IsInitialized == true && curProcess != GameProcess.End)
            {
                curProcess = GameProcess.End;    // 중복처리 방지

                List<Achievement> achievements = new List<Achievement>();
                AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                if (achievement_mgr != null)
                {
                    achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, true));
                }

                WebController.Instance.SuccessPlunder(recorder, achievements, OnSuccessPlunder);
            }

            yield return null;
        }

        /// <summary>
        /// Sends the same success report as SuccessQuest; whichever of the two runs first sets End,
        /// and the other then does nothing.
        /// </summary>
        protected override void OnKeyMotherEnd()
        {
            if (GameCore.IsInitialized == true && curProcess != GameProcess.End)
            {
                curProcess = GameProcess.End;    // 중복처리 방지

                List<Achievement> achievements = new List<Achievement>();
                AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                if (achievement_mgr != null)
                {
                    achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, true));
                }

                WebController.Instance.SuccessPlunder(recorder, achievements, OnSuccessPlunder);
            }
        }

        /// <summary>
        /// Shows the plunder success popup with the raw response and ends the quest. Unlike the
        /// normal quest, nothing is written to saved data.
        /// </summary>
        protected void OnSuccessPlunder<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();

            Res_PlunderSuccess response = data as Res_PlunderSuccess;
            
            OnSuccess(response.achieve_update_datas);

            PopupMgr.CancelRevive();

            Popup popup = PopupMgr.AddPopup(PopupType.PLUNDERSUCCESS, ExitQuest);
            popup.SetData<T>(data);

            OnEndQuest(true);
        }

        /// <summary>
        /// Ignored outside Play. Starts the respawn wait through OnEndPlayerDie, and when both line
        /// transforms exist it moves the camera onto the line between them and turns on HUD observe
        /// mode. RevivePlayer undoes both.
        /// </summary>
        public override void EndPlayerDie()
        {
            if (CurProcess != GameProcess.Play)
                return;

            if (recorder != null)
                recorder.OnEndPlayerDie();

            OnEndPlayerDie();

            if (lineCamera_Start != null && lineCamera_End != null)
            {
                localPlayer.CameraMan.OnEndPlayerDie(lineCamera_Start.position, lineCamera_End.position);
                hud.SetObserveMode(true);
            }
        }

        protected override void OnEndPlayerDie()
        {
            StartCoroutine(WaitForRespawn());
        }

        /// <summary>
        /// Counts 10 down to 1, once per second, toasting the remaining seconds only while in Play.
        /// Other states, such as Pause, still count down silently, and WaitEnd or End stops the
        /// loop. The player revives only if the process is still Play afterwards; for example,
        /// toasts 10 through 1 are followed by OnRevive and RevivePlayer(true) ten seconds later.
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
                    break;
                }

                --wait_time;

                yield return new WaitForSeconds(1f);
            }

            if (curProcess == GameProcess.Play)
            {
                OnRevive();

                RevivePlayer(true);
            }
        }
        
        /// <summary>
        /// Restores the normal camera and HUD when the observer view was possible, adds the
        /// Plunder_DeathDebuff buff if system data has one, clears playerDie and respawns through
        /// playerSpawner. It then tells the recorder and resets all HUD cooldowns; is_revive does
        /// not change this path.
        /// </summary>
        protected override void RevivePlayer(bool is_revive)
        {
            if (lineCamera_Start != null && lineCamera_End != null)
            {
                localPlayer.CameraMan.OnPlayerRevive();
                hud.SetObserveMode(false);
            }

            SDataSkill check_skill = SystemDataMgr.Instance.PlayerSkillMgr.FindBuff(SkillType.Plunder_DeathDebuff);
            if (check_skill != null)
            {
                LocalPlayer.AddBuff(check_skill);
            }

            playerDie = false;
            if (playerSpawner != null)
            {
                playerSpawner.Spawn();
            }

            recorder.OnPlayerRevive();

            PlayerHUD.Instance.ResetAllCooltime();
        }
        
        /// <summary>
        /// Always passes false to the base, whatever is_ok is, so closing either plunder popup
        /// returns to camp rather than retrying. Expedition data is cleared first, even when the
        /// core is not initialized.
        /// </summary>
        public override void ExitQuest(bool is_ok = false)
        {
            SystemDataMgr.Instance.ExpeditionMgr.Clear();

            base.ExitQuest(false);

            Time.timeScale = 1f; // tough fix

            if (GameCore.IsInitialized == true)
            {
                Player.Instance.InvenMgr.preset = -1;

                curProcess = GameProcess.End;

                response = null;
                game_data = null;

                // achievement manager clear quest
                AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                if (achievement_mgr != null)
                {
                    // Achievement quest state is cleared here, which the normal quest exit does
                    // not do.
                    achievement_mgr.ClearQuest();
                }

                SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
            }
        }

        /// <summary>
        /// Kills a still-living player first. Then, if the core is initialized and the process is
        /// Play or WaitEnd, it sets End and reports the failure; FailPlunder gets only the
        /// achievements, not the recorder. In other states nothing more happens, whereas the normal
        /// quest would exit.
        /// </summary>
        public override void FailQuest()
        {
            if (localPlayer != null && localPlayer.HP.IsAlive == true)
            {
                localPlayer.HP.KillMySelf(DestructionType.Normal);
            }

            if (GameCore.IsInitialized == true)
            {
                if (curProcess == GameProcess.Play || curProcess == GameProcess.WaitEnd)
                {
                    curProcess = GameProcess.End;    // 중복처리 방지

                    List<Achievement> achievements = new List<Achievement>();
                    AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                    if (achievement_mgr != null)
                    {
                        achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, false));
                    }

                    WebController.Instance.FailPlunder(achievements, OnFailPlunder);
                }
            }
        }

        /// <summary>
        /// The fail popup receives the typed response, and closing it calls ExitQuest, which
        /// returns to camp.
        /// </summary>
        void OnFailPlunder<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();

            Res_PlunderFail response = data as Res_PlunderFail;

            OnFail(response.achieve_update_datas);

            Popup popup = PopupMgr.AddPopup(PopupType.PLUNDERFAIL, ExitQuest);
            popup.SetData<Res_PlunderFail>(response);

            OnEndQuest(false);
        }
    }
}
