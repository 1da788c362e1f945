/*
 * Runs a normal quest session on top of GameMgr. When the core is initialized, InitQuest matches
 * each scene Spawner against the quest-creation response, recording companion and corrupt
 * comrades, then spawns and wires up the local player. StartQuest decides whether the in-scene
 * tutorial trigger survives, and CheckTime counts seconds until the limit kills the player.
 * Success counts down wait_endtime before reporting to the server, while failure reports at once.
 * Each server callback shows a result popup that calls ExitQuest, which either returns to camp or
 * requests the same quest again for a retry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
    public class NormalQuestMgr : GameMgr
    {
        /// <summary>
        /// Scene trigger for the in-game tutorial. StartQuest destroys its object and nulls this
        /// field unless the tutorial still has to run, so it stays set only while a tutorial can
        /// start.
        /// </summary>
        public ManualTrigger tutorialTrigger;

        /// <summary>
        /// Set in Start by casting the shared PlayerHUD with as, so it is null when that HUD is not
        /// a QuestHUD; CheckTime, OnRetryQuest and the tutorial handlers all call through it.
        /// </summary>
        QuestHUD hud = null;

        protected override void Start()
        {
            hud = PlayerHUD.Instance as QuestHUD;

            base.Start();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            tutorialTrigger = null;
        }

        /// <summary>
        /// Does nothing unless GameCore is initialized. limit_time and the recovery and revive
        /// potion counts come from game_data, and every Spawner in the scene is either loaded from
        /// the server response or initialized with its own data.
        /// </summary>
        protected override void InitQuest()
        {
            if (GameCore.IsInitialized == true)
            {
                limit_time = game_data.LimitTime;

                recovery = game_data.RecoveryPotion;
                revive = game_data.RevivePotion;

                // Cast with as, so a response of any other type gives null here.
                Res_CreateQuest _response = response as Res_CreateQuest;

                Spawner[] spawners = GameObject.FindObjectsOfType<Spawner>();
                for (int i = 0, max = spawners.Length; i < max; ++i)
                {
                    Spawner spawner = spawners[i];

                    // ImportSpawnData already calls Init on a match, so this Init runs only for
                    // spawners with no matching entry, and each spawner is initialized exactly
                    // once.
                    if (ImportSpawnData(spawner, _response) == false)
                        spawner.Init();
                }
                // player
                Player player = Player.Instance;
                if (player != null)
                {
                    // NewGame runs before the spawner reads the player's level and equipped items,
                    // so the spawned character is built from the fresh session state.
                    player.NewGame();
                    playerSpawner.SetLevel(player.Level);
                    playerSpawner.SetItems(player.InvenMgr.GetEquippedItems());

                    // SpawnPlayer(0) may give null; the reset and camera binding below run only
                    // when a player was spawned.
                    localPlayer = SpawnPlayer(0);

                    if (localPlayer != null)
                    {
                        localPlayer.Reset();
						// A main camera without a CameraMan leaves the player with no camera link.
						CameraMan cameraMan =Camera.main.GetComponent<CameraMan>();
						if (cameraMan != null)
							localPlayer.SetCameraMan(cameraMan);
                    }
                }
            }
		}

        /// <summary>
        /// Searches the response lists in a fixed order: item boxes, objects, monsters, then
        /// comrades. It stops at the first entry whose uid equals the spawner's UID and whose
        /// spawner_type fits that list, imports it and calls Init, and returns true. If no list has
        /// a match it returns false. For example, an item_data entry with a matching uid but typed
        /// Monster is passed over, and the search goes on to the later lists.
        /// </summary>
        bool ImportSpawnData(Spawner spawner, Res_CreateQuest _response)
        {
            // Item Box
            for (int j = 0; j < _response.item_data.Count; ++j)
            {
                SpawnItemBoxData data = _response.item_data[j];
                if (spawner.UID == data.uid && data.spawner_type == SpawnerType.ItemBox)
                {
                    // Spawn
                    spawner.ImportMapInfo<SpawnItemBoxData>(data);
                    spawner.Init();

                    return true;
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

            // Monster
            for (int j = 0; j < _response.monster_data.Count; ++j)
            {
                SpawnMonsterData data = _response.monster_data[j];
                if (spawner.UID == data.uid && data.spawner_type == SpawnerType.Monster)
                {
                    // Spawn
                    spawner.ImportMapInfo<SpawnMonsterData>(data);
                    spawner.Init();

                    return true;
                }
            }

            // Companion & Corrupt
            for (int j = 0; j < _response.comrade_data.Count; ++j)
            {
                SpawnComradeData data = _response.comrade_data[j];
                // Comrade entries match on uid first, and only the Companion and Corrupt types are
                // accepted. Each accepted entry's comrade_data is also appended to companions or
                // corrupts, once per matching spawner.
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

            return false;
        }

        protected override void StartQuest()
        {
            // The start animation plays before base.StartQuest when the core is not initialized
            // and after it when it is. Both cases need game_data to be non-null.
            if (GameCore.IsInitialized == false && game_data != null)
            {
                playerSpawner.PlayStartAnimation();
            }

            base.StartQuest();

            if (GameCore.IsInitialized == true && game_data != null)
            {
                playerSpawner.PlayStartAnimation();
            }

            // The trigger is kept only for level 1 of quest 20002 or 20007 when the related
            // achievement counts add up to zero. In that case curTutorial becomes Ready and the
            // method returns early. Otherwise the trigger object is destroyed and curTutorial is
            // set to End.
            if (tutorialTrigger != null)
            {
                if (game_data != null && game_data.QuestLevel == 1)
                {
                    // 업적 체크
                    AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;

                    AchievementSubject subject = AchievementSubject.None;
                    switch (game_data.Index)
                    {
                        case 20002: subject = AchievementSubject.KillObjectCount; break;
                        // For 20007 the check applies only while that quest level is not yet
                        // cleared. Once it is cleared, subject stays None and the tutorial is
                        // removed.
                        case 20007: if (Util.IsClearedQuest(game_data.Index, game_data.QuestLevel) == false) subject = AchievementSubject.SummonCount; break;
                    }

                    if (subject != AchievementSubject.None)
                    {
                        int cur_count = 0;

                        // Counts are summed over every achievement of the subject, so any progress
                        // at all, such as a total of 1, means the tutorial is skipped.
                        List<Achievement> _achievements = achievement_mgr.GetAllAchievements(subject);
                        for (int i = _achievements.Count - 1; i >= 0; --i)
                            cur_count += _achievements[i].GetCurCount();

                        if (cur_count == 0)
                        {
                            curTutorial = InGameTutorial.Ready;
                            return;
                        }
                    }
                }

                // 튜토리얼 비활성
                DestroyImmediate(tutorialTrigger.gameObject);
                tutorialTrigger = null;
            }

            // Reached in every case that did not return with Ready, including when no trigger was
            // assigned.
            curTutorial = InGameTutorial.End;
        }

        protected override void OnStartPlay()
        {
            base.OnStartPlay();

            // Only for level 1 of quest 20001, and only while that level is not yet cleared, a
            // particle is played on the HUD's auto_play control.
            if (GameCore.IsInitialized == true && game_data.Index == 20001 && game_data.QuestLevel == 1)
            {
                if (Util.IsClearedQuest(20001, 1) == false)
                {
                    Util.PlayParticle("Particle/UI/UI_AutoFight_01", PlayerHUD.Instance.auto_play.CachedTransform);
                }
            }
        }

        /// <summary>
        /// Ticks once per second. In Play, with the player alive, elapsed_time and play_time each
        /// gain 1 and the HUD shows limit_time minus elapsed_time. For example, with limit_time
        /// 300, the tick that brings elapsed_time from 299 to 300 shows 0, kills the player and
        /// ends the coroutine. A dead player, WaitEnd or End also stops it, and any other state,
        /// such as Pause, waits without counting.
        /// </summary>
        protected override IEnumerator CheckTime()
        {
            while (true)
            {
                if (curProcess == GameProcess.Play)
                {
                    if (localPlayer.HP.IsAlive == true)
                    {
                        ++elapsed_time;
                        ++play_time;

                        hud.SetRemainTime(limit_time - elapsed_time);

                        if (elapsed_time >= limit_time)
                        {
                            // 시간종료 프로세스
                            if (localPlayer != null && localPlayer.HP.IsAlive == true)
                            {
                                localPlayer.HP.KillMySelf(DestructionType.Normal);
                            }

                            yield break;
                        }
                    }
                    else
                        break;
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

        /// <summary>
        /// Moves to WaitEnd and lowers wait_endtime by one each second, showing the localized
        /// EndGameTimer toast with the current value. The loop also keeps going during Pause. When
        /// the value reaches 0 with the core initialized, End is set before the server call and the
        /// successful-end achievements go out with the recorder.
        /// </summary>
        protected override IEnumerator SuccessQuest()
        {
            // Cancels any revive prompt before the success countdown begins.
            PopupMgr.CancelRevive();

            curProcess = GameProcess.WaitEnd;

            while (curProcess == GameProcess.WaitEnd || curProcess == GameProcess.Pause)
            {
                // For example, wait_endtime 3 shows toasts for 3, 2 and 1 over three seconds, and
                // the report is sent on the fourth pass.
                if (wait_endtime != 0)
                {
                    string format = Util.LocalizedContentsString("EndGameTimer");
                    string toast = string.Format(format, wait_endtime);

                    PlayerHUD.Instance.AddToast(toast);
                }
                else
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

                        WebController.Instance.SuccessQuest(recorder, achievements, OnSuccessNormalQuest);
                    }

                    yield break;
                }

                --wait_endtime;

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Server callback for a successful quest. It clears toasts, applies the achievement
        /// updates, shows the success popup (which calls ExitQuest when closed) and ends the quest.
        /// If Util does not yet report this level as cleared, it records the clear, flags any newly
        /// opened act or difficulty and queues a camp toast for each follow-up quest. It then saves
        /// the user data.
        /// </summary>
        protected void OnSuccessNormalQuest<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();

            Res_SuccessQuest response = data as Res_SuccessQuest;

            OnSuccess(response.achieve_update_datas);

            PopupMgr.CancelRevive();

            Popup popup = PopupMgr.AddPopup(PopupType.QUESTSUCCESS, ExitQuest);
            popup.SetData<T>(data);

            OnEndQuest(true);

            if (Util.IsClearedQuest(game_data.Index, game_data.QuestLevel) == false)
            {
                // 클리어 퀘스트 정보 갱신
                Dictionary<int, int> clear_quests = null;
                SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out clear_quests);

                // The indexer adds or overwrites the entry, so each quest index keeps one level:
                // the one just cleared.
                clear_quests[game_data.Index] = game_data.QuestLevel;

                SaveDataMgr.WriteUserData<int, int>("?tag=CLEARQUEST", clear_quests);

                List<SDataQuest> quest_list = SystemDataMgr.Instance.QuestMgr.GetAllQuest();
                for (int i = 0; i < quest_list.Count; ++i)
                {
                    SDataQuest quest = quest_list[i];
                    if (quest.QuestType == QuestType.Normal || quest.QuestType == QuestType.Hard || quest.QuestType == QuestType.Hell || quest.QuestType == QuestType.Special)
                    {
                        // A follow-up is a quest of the four listed types whose PrevIndex and
                        // PrevLevel name the quest just cleared. A different act or level on it is
                        // saved as a newly opened act or difficulty.
                        if (quest.PrevIndex == game_data.Index && quest.PrevLevel == game_data.QuestLevel)
                        {
                            if (game_data.Act != quest.Act)
                                SaveDataMgr.WriteUserData<int>("?tag=OPENNEWACT", quest.Act);
                            if (game_data.QuestLevel != quest.QuestLevel)
                                SaveDataMgr.WriteUserData<int>("?tag=OPENNEWDIFFICULTY", quest.QuestLevel);

                            // The toast nests localized strings: the quest's name format is filled
                            // with the localized level label (QUESTLEVEL plus the level number),
                            // and the result goes into the OPENQUEST text.
                            CampMgr.toasts.Enqueue(string.Format(Util.LocalizedContentsString("OPENQUEST"), string.Format(Util.LocalizedNameString(quest.Index.ToString()), Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", quest.QuestLevel)))));
                        }
                    }
                }

                if (game_data.Index == 20015 && game_data.QuestLevel == 1)
                    Player.Instance.RequestReview = true;
            }

            // Outside the first-clear block, so the save runs after every success.
            SaveDataMgr.SaveUserData();
        }

        /// <summary>
        /// Offers the revive popup, with the recorder's dropped items as its data, while
        /// recorder.ReviveCount is below game_data.ReviveLimit. At or past the limit it calls
        /// RevivePlayer(false) directly; for example, a limit of 2 with a count of 2 shows no
        /// popup.
        /// </summary>
        protected override void OnEndPlayerDie()
        {
            if (recorder.ReviveCount < game_data.ReviveLimit)
            {
                Popup popup = PopupMgr.AddPopup(PopupType.REVIVE, RevivePlayer);
                popup.SetData<List<BMNet.ItemData>>(recorder.DropItems);

                StopCoroutine(CheckTime());
            }
            else // 이 경우 부활 실패한다고 봐도 됨
            {
                RevivePlayer(false); // => 실패처리
            }
        }

        /// <summary>
        /// Ignored outside Play. After the recorder notes the death, an uninitialized core always
        /// gets the revive popup with no limit check, while an initialized one goes through
        /// OnEndPlayerDie and its limit.
        /// </summary>
        public override void EndPlayerDie()
        {
            if (CurProcess != GameProcess.Play)
                return;

            if (recorder != null)
                recorder.OnEndPlayerDie();

            if (GameCore.IsInitialized == false)
            {
                Popup popup = PopupMgr.AddPopup(PopupType.REVIVE, RevivePlayer);
                popup.SetData<List<BMNet.ItemData>>(recorder.DropItems);
            }
            else
                OnEndPlayerDie();
        }

        /// <summary>
        /// With an initialized core in Play or WaitEnd, it sets End and reports the failure with
        /// the failure achievements, and the callback shows the fail popup. In every other case it
        /// goes straight to ExitQuest(false), so a second call after End was set exits instead of
        /// reporting again.
        /// </summary>
        public override void FailQuest()
        {
            if (GameCore.IsInitialized == true)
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

                    WebController.Instance.FailQuest(recorder, achievements, OnFailNormalQuest);
                    return;
                }
            }

            ExitQuest(false);
        }

        /// <summary>
        /// With the core initialized, is_ok false clears the preset to -1, drops response and
        /// game_data and loads the camp scene. is_ok true asks the server for a new quest with the
        /// same index and level and continues in OnRetryQuest.
        /// </summary>
        public override void ExitQuest(bool is_ok = false)
        {
            base.ExitQuest(is_ok);

            // timeScale is reset on every call, whether or not the core is initialized.
            Time.timeScale = 1f; // tough fix

            if (GameCore.IsInitialized == true)
            {
                if (is_ok == false)
                {
                    Player.Instance.InvenMgr.preset = -1;

                    curProcess = GameProcess.End;

                    response = null;
                    game_data = null;

                    SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
                }
                else
                {
                    WebController.Instance.CreateQuest(game_data.Index, (byte)game_data.QuestLevel, OnRetryQuest);
                }
            }
        }

        /// <summary>
        /// Stores the new creation response and restores the last preset saved for this quest
        /// index, or -1 when the index has none. It then fades the HUD to black and reloads the
        /// game scene with the index as its argument. game_data still holds the same quest here, so
        /// its Index keys both the preset lookup and the scene load.
        /// </summary>
        void OnRetryQuest<T>(T data)
        {
            response = data as Res_CreateQuest;

            Dictionary<int, int> lastused_presets;
            if (SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out lastused_presets) == true)
            {
                if (lastused_presets.ContainsKey(game_data.Index) == true)
                    Player.Instance.InvenMgr.preset = lastused_presets[game_data.Index];
                else
                    Player.Instance.InvenMgr.preset = -1;
            }

            hud.FadeOut(1f, 1f, Color.black);
            SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Game, game_data.Index.ToString());
        }

        /// <summary>
        /// Unlike the success callback, the fail popup gets no data and nothing is saved locally.
        /// </summary>
        void OnFailNormalQuest<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();

            Res_FailQuest response = data as Res_FailQuest;

            OnFail(response.achieve_update_datas);

            PopupMgr.AddPopup(PopupType.QUESTFAIL, ExitQuest);

            OnEndQuest(false);
        }

        #region Tutorial Settle

        /// <summary>
        /// Acts only when StartQuest left the tutorial Ready, game_data is set and the quest is at
        /// level 1. Each of three quest indexes plays its own conversation, moves curTutorial to
        /// the matching step and pauses the game. Any other index leaves the state at Ready.
        /// </summary>
        public override void OnTutorialTriggerEnter()
        {
            if (curTutorial != InGameTutorial.Ready)
                return;

            if (game_data == null)
                return;

            if (game_data.QuestLevel != 1)
                return;

            switch (game_data.Index)
            {
                // 배후 공격 튜토리얼
                case 20002: hud.PlayConversation(186120, EndConversation); curTutorial = InGameTutorial.Howto_BackAttack; Pause(); break;
                // 소환 튜토리얼
                case 20007: hud.PlayConversation(186140, EndConversation); curTutorial = InGameTutorial.Howto_Summon; Pause(); break;
                // 오벨리스크 튜토리얼
                case 20047: hud.PlayConversation(186150, EndConversation); curTutorial = InGameTutorial.Howto_Ballista; Pause(); break;
            }
        }

        /// <summary>
        /// For the back-attack step, the attack controls are shown and the game stays paused until
        /// OnSetCommand sees an attack. The other two steps resume as soon as the conversation
        /// ends, and curTutorial is not changed here.
        /// </summary>
        void EndConversation()
        {
            switch (curTutorial)
            {
                case InGameTutorial.Howto_BackAttack:
                {
                    hud.VisibleAttack1Control(true);
                    hud.VisibleAttack2Control(true);
                }
                break;
                case InGameTutorial.Howto_Summon:
                case InGameTutorial.Howto_Ballista:
                {
                    Resume();
                }
                break;
            }
        }

        /// <summary>
        /// During the back-attack step, the first Attack1 or Attack2 command resumes play and ends
        /// the tutorial. move_input and cmd are passed through unchanged.
        /// </summary>
        public override void OnSetCommand(ref Vector3 move_input, ref Command cmd)
        {
            switch (curTutorial)
            {
                case InGameTutorial.Howto_BackAttack:
                {
                    switch (cmd)
                    {
                        case Command.Attack1:
                        case Command.Attack2:
                        {
                            Resume();
                            curTutorial = InGameTutorial.End;
                        }
                        break;
                    }
                }
                break;
            }
        }
        #endregion Tutorial Settle

    }
}
