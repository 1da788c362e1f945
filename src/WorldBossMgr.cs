/*
 * Runs the world boss game mode. Before play it loads the boss data from an asset bundle. It then
 * fills the scene's spawners from the server's create response and spawns the local player. While
 * playing, a once-per-second timer kills the player when the limit runs out, and a short
 * part-break tutorial runs for players whose world boss achievement counts are all zero. Success
 * or failure sends the achievements to the server and shows a result popup whose callback is
 * ExitQuest. ExitQuest then either requests a new world boss and reloads the game scene, or
 * returns to camp.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using BMNet;

namespace Ire
{
    public class WorldBossMgr : GameMgr
    {
        #region Member
        /// <summary>
        /// Set in Start by casting PlayerHUD.Instance with as, so it is null unless the active HUD
        /// is a WorldBossHUD; the timer, retry and tutorial code all call it.
        /// </summary>
        WorldBossHUD hud = null;

        /// <summary>
        /// Holds the picker from OnShowBreakablePart until EndConversation reveals it, after which
        /// it is reset to null.
        /// </summary>
        Picker picker = null;
        #endregion

        #region Override
        protected override void Start()
        {
            hud = PlayerHUD.Instance as WorldBossHUD;

            base.Start();
        }

        protected override IEnumerator LoadAdditiveGameData()
        {
            // The boss data is handed to SystemDataMgr before the bundle is unloaded, and
            // OnDestroy clears that data when this manager goes away.
            string worldboss_key = "worldboss.10birds";
            yield return ResourcesMgr.LoadAssetBundle(worldboss_key);
            SystemData_WorldBoss boss = ResourcesMgr.GetAssetBundle(worldboss_key, "SystemData_WorldBoss") as SystemData_WorldBoss;
            SystemDataMgr.Instance.WorldBossMgr.Initialize(boss.data);
            ResourcesMgr.UnloadAssetBundle(worldboss_key);
        }

        protected override void InitQuest()
        {
            if (GameCore.IsInitialized)
            {
                limit_time = game_data.LimitTime;
                recovery = game_data.RecoveryPotion;
                revive = game_data.RevivePotion;
                // The inherited response must be a Res_CreateWorldboss, either from the create
                // request that started the game or from OnRetryWorldBoss.
                Res_CreateWorldboss responose = response as Res_CreateWorldboss;
                Spawner[] spawners = FindObjectsOfType<Spawner>();
                for (int s = 0, max = spawners.Length; s < max; ++s)
                {
                    Spawner spawner = spawners[s];
                    bool imported = false;
                    // A spawner matches an entry only when both its UID and the entry's spawner
                    // type agree. The boss list is searched first, and a boss match skips the
                    // comrade search.
                    for (int b = 0, bmax = responose.boss_data.Count; b < bmax; ++b)
                    {
                        BMNet.SpawnBossData boss_data = responose.boss_data[b];
                        if (spawner.UID == boss_data.uid && boss_data.spawner_type == BMNet.SpawnerType.Boss)
                        {
                            spawner.ImportMapInfo(boss_data);
                            spawner.Init();
                            imported = true;
                            break;
                        }
                    }
                    if (!imported)
                    {
                        for (int c = 0, cmax = responose.comrade_data.Count; c < cmax; ++c)
                        {
                            BMNet.SpawnComradeData companion_data = responose.comrade_data[c];
                            if (spawner.UID == companion_data.uid && companion_data.spawner_type == BMNet.SpawnerType.Comrade)
                            {
                                // Each matched comrade's data is also collected into companions,
                                // alongside being imported into its spawner.
                                companions.Add(companion_data.comrade_data);
                                spawner.ImportMapInfo(companion_data);
                                spawner.Init();
                                imported = true;
                                break;
                            }
                        }
                    }
                    //한번도 안돌면..
                    if (!imported)
                        spawner.Init();
                }
                Player player = Player.Instance;
                if (player != null)
                {
                    player.NewGame();

                    // Level and equipped items go to the player spawner before SpawnPlayer(0), so
                    // the spawned player is built from them.
                    playerSpawner.SetLevel(player.Level);
                    playerSpawner.SetItems(player.InvenMgr.GetEquippedItems());
                    localPlayer = SpawnPlayer(0);
                    if (localPlayer != null)
                    {
                        localPlayer.Reset();
                        CameraMan cameraMan = Camera.main.GetComponent<CameraMan>();
                        if (cameraMan != null)
                        {
                            localPlayer.SetCameraMan(cameraMan);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the tutorial runs by summing GetCurCount over every world boss
        /// achievement. For example, counts of 0 and 0 give Ready, while any positive count, or a
        /// null game_data, gives End.
        /// </summary>
        protected override void StartQuest()
        {
            base.StartQuest();
            if (game_data != null)
            {
                int total_count = 0;
                AchievementMgr tAchieveMgr = Player.Instance.AchievementMgr;
                if (tAchieveMgr != null)
                {
                    List<Achievement> target_list = tAchieveMgr.GetAllAchievements(AchievementSubject.AS_WORLDBOSS);
                    for (int i = 0, max=target_list.Count; i < max; ++i)
                    {
                        total_count += target_list[i].GetCurCount();
                    }
                }

                if (total_count == 0)
                {
                    curTutorial = InGameTutorial.Ready;
                    return;
                }
            }

            curTutorial = InGameTutorial.End;
        }

        /// <summary>
        /// Ticks once a second. Only in Play with a living player does it count elapsed and play
        /// time and update the remaining time on the HUD. Other states, such as Pause, loop without
        /// counting, and the coroutine ends on death, WaitEnd or End. With a limit_time of 300, the
        /// 300th tick shows 0 remaining and kills the player.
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
                                // Stops the timer right after the forced death so it never ticks
                                // past the limit.
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        yield break;
                    }
                }
                else if (curProcess == GameProcess.WaitEnd)
                {
                    yield break;
                }
                else if (curProcess == GameProcess.End)
                {
                    yield break;
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Counts wait_endtime down once a second, showing the countdown toast on each tick, and
        /// does not count while paused. With wait_endtime at 3, toasts show 3, 2 and 1, and the
        /// next tick sends the result. The loop ends without sending if the state leaves WaitEnd
        /// and Pause.
        /// </summary>
        protected override IEnumerator SuccessQuest()
        {
            PopupMgr.CancelRevive();

            while (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.Pause)
            {
                if (curProcess != GameProcess.Pause)
                {
                    if (wait_endtime != 0)
                    {
                        string format = Util.LocalizedContentsString("EndGameTimer");
                        string toast = string.Format(format, wait_endtime);
                        PlayerHUD.Instance.AddToast(toast);
                    }
                    else
                    {
                        if (GameCore.IsInitialized && curProcess != GameProcess.End)
                        {
                            // 스테이지 성공에 대한 칭호를 습득 조건을 확인한다.
                            curProcess = GameProcess.End;
                            List<Achievement> achievements = new List<Achievement>();
                            AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                            if (achievement_mgr != null)
                            {
                                // The true flag marks the quest as cleared when checking
                                // achievement conditions. The recorder is sent with the success
                                // request but not with the failure request.
                                achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, true));
                            }
                            WebController.Instance.SuccessWorldboss(recorder, achievements, OnSuccessWorldBoss<object>);

                        }
                        yield break;
                    }
                    --wait_endtime;
                }
                yield return new WaitForSeconds(1.0f);
            }
            yield break;
        }

        /// <summary>
        /// Clears the countdown toast and applies the server's achievement updates. It then shows
        /// the success popup with the raw response, whose close callback is ExitQuest, and finally
        /// ends the quest as a success.
        /// </summary>
        protected void OnSuccessWorldBoss<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();

            // The as cast yields null unless the callback data is a Res_SuccessWorldboss.
            Res_SuccessWorldboss response = data as Res_SuccessWorldboss;

            OnSuccess(response.achieve_update_datas);

            // 그냥 여기에서 보냈던 부활 팝업은 무조건 닫자!
            PopupMgr.CancelRevive();

            Popup popup = PopupMgr.AddPopup(PopupType.WORLDBOSSSUCCESS, ExitQuest);

            popup.SetData(data);

            // 스테이지 종료
            OnEndQuest(true);
        }

        /// <summary>
        /// Offers a revive while the revive count is below the limit. With a ReviveLimit of 2,
        /// counts 0 and 1 open the revive popup with the dropped items, while count 2 calls
        /// RevivePlayer(false) directly.
        /// </summary>
        protected override void OnEndPlayerDie()
        {
            if (recorder.ReviveCount < game_data.ReviveLimit)
            {
                Popup popup = PopupMgr.AddPopup(PopupType.REVIVE, RevivePlayer);
                StopCoroutine(CheckTime());
                popup.SetData(recorder.DropItems);
            }
            else
            {
                RevivePlayer(false);
            }
        }

        /// <summary>
        /// Reports failure only from Play or WaitEnd. Setting End first keeps later calls and the
        /// success countdown from sending a second result.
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
                        achievements.AddRange(achievement_mgr.OnEndQuest(recorder, game_data.QuestType, false));
                    }
                    WebController.Instance.FailWorldboss(achievements, OnFailWorldBoss<object>);
                }
            }
        }

        /// <summary>
        /// Mirrors the success callback: it clears the toast, applies the achievement updates,
        /// opens the fail popup wired to ExitQuest and ends the quest as a failure.
        /// </summary>
        void OnFailWorldBoss<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();

            Res_FailWorldboss response = data as Res_FailWorldboss;

            OnFail(response.achieve_update_datas);

            PopupMgr.AddPopup(PopupType.WORLDBOSSFAIL, ExitQuest);
            OnEndQuest(false);
        }


        /// <summary>
        /// Restores the normal time scale after the base exit. A true is_ok asks the server for a
        /// new world boss with the same index and level. Otherwise it resets the inventory preset,
        /// drops the quest response and data, and loads the camp scene.
        /// </summary>
        public override void ExitQuest(bool is_ok = false)
        {
            base.ExitQuest(is_ok);

            Time.timeScale = 1.0f;

            if (GameCore.IsInitialized)
            {
                if (is_ok)
                {
                    // The cast to byte wraps any quest level above 255.
                    WebController.Instance.CreateWorldboss(game_data.Index, (byte)game_data.QuestLevel, OnRetryWorldBoss<object>);
                }
                else
                {
                    Player.Instance.InvenMgr.preset = -1;

                    curProcess = GameProcess.End;
                    response = null;
                    game_data = null;
                    SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                }
            }
        }

        /// <summary>
        /// Stores the new create response for the next InitQuest and reloads the game scene, keyed
        /// by the quest index, behind a one-second fade to black.
        /// </summary>
        void OnRetryWorldBoss<T>(T data)
        {
            response = data as Res_CreateWorldboss;
            hud.FadeOut(1f, 1f, Color.black);
            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Game, game_data.Index.ToString());
        }

        /// <summary>
        /// Starts the part-break tutorial only when it is in the Ready state and the part belongs
        /// to a BossController. It warps the player to the picker, keeps the picker for
        /// EndConversation, plays the conversation and pauses the game.
        /// </summary>
        public override void OnShowBreakablePart(MoveController from, Picker picker)
        {
            if (game_data == null) return;
            if (curTutorial != InGameTutorial.Ready) return;
            if (from is BossController)
            {
                localPlayer.Warp(picker.transform);
                this.picker = picker;
                hud.PlayConversation(186130, EndConversation);
                curTutorial = InGameTutorial.Howto_PartBreak;
                Pause();
            }
        }

        /// <summary>
        /// Holding a part during the part-break step resumes play and finishes the tutorial; in any
        /// other tutorial state it does nothing.
        /// </summary>
        public override void OnPart_Hold()
        {
            switch (curTutorial)
            {
                case InGameTutorial.Howto_PartBreak:
                    Resume();
                    curTutorial = InGameTutorial.End;
                    break;
            }
        }

        /// <summary>
        /// When the tutorial conversation ends, it reveals the stored picker on the HUD and forces
        /// its in-state. Clearing the reference afterwards means this happens only once.
        /// </summary>
        void EndConversation()
        {
            switch (curTutorial)
            {
                case InGameTutorial.Howto_PartBreak:
                    if (picker != null)
                    {
                        hud.VisiblePickerForTutorial(picker);
                        picker.ForceIs_In();
                        picker = null;
                    }
                    break;
            }
        }
        /// <summary>
        /// Releases the boss data loaded in LoadAdditiveGameData before the base teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            SystemDataMgr.Instance.WorldBossMgr.Clear();
            base.OnDestroy();
        }
        #endregion
    }
}
