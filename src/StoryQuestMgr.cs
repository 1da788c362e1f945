/*
 * Runs a story quest scene on top of GameMgr. InitQuest binds scene spawners to the server's
 * quest-creation reply and spawns the local player with either a fixed item loadout or the
 * equipped items. StartQuest shows a prologue popup whose close starts play, and CheckTime ticks
 * once per second until the time limit kills the player. The success reply merges rewards, records
 * the cleared level in user save data, queues unlock toasts and picks the next quest to suggest.
 * Exit clears the static GameMgr quest state and loads the camp scene; most steps run only when
 * GameCore.IsInitialized is true.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Ire
{
    public class StoryQuestMgr : GameMgr
    {
        /// <summary>
        /// Scene-assigned target for WarpToPoint; when left unassigned the warp is skipped.
        /// </summary>
        public Transform warpPoint;

        /// <summary>
        /// Copies the time limit and potion counts from the static quest data, binds every Spawner
        /// in the scene to its monster entry, then configures the player spawner and spawns the
        /// local player at index 0.
        /// </summary>
        protected override void InitQuest()
        {
            if (GameCore.IsInitialized)
            {
                limit_time = GameMgr.game_data.LimitTime;
                recovery = GameMgr.game_data.RecoveryPotion;
                revive = GameMgr.game_data.RevivePotion;

                // GameMgr.response is read as the quest-creation reply; its monster_data pairs
                // spawner UIDs with spawn settings.
                var response = GameMgr.response as BMNet.Res_CreateQuest;

                var spawners = GameObject.FindObjectsOfType<Spawner>();
                var monster_data = response.monster_data;

                // For each spawner, the first monster entry with a matching uid and type TYPE_EACH
                // is imported before Init, and the goto skips the fallback Init so no spawner is
                // initialized twice. Example: with entries for UIDs 3 and 7, a spawner with UID 5
                // gets only the plain Init.
                for (int i = 0, len = spawners.Length; i < len; i++)
                {
                    var spawner = spawners[i];

                    for (int j = 0, len2 = monster_data.Count; j < len2; j++)
                    {
                        var data = monster_data[j];
                        if (spawner.UID == data.uid && data.spawner_type == BMNet.SpawnerType.TYPE_EACH)
                        {
                            spawner.ImportMapInfo<BMNet.SpawnMonsterData>(data);
                            spawner.Init();
                            goto CONTINUE;
                        }
                    }

                    spawner.Init();
                CONTINUE:
                    continue;
                }

                // When Player.Instance is null no player is spawned and localPlayer is not
                // assigned here.
                var player = Player.Instance;
                if (player != null)
                {
                    player.NewGame();

                    // Level and items go to playerSpawner first; SpawnPlayer is called only after
                    // both are set.
                    playerSpawner.SetLevel(player.Level);

                    // MANA_END quests ignore the player's own gear and build a fixed list of seven
                    // inventory entries: the first is chosen by the equipped weapon's type and the
                    // other six are constant.
                    if (GameMgr.game_data.QuestType == BMNet.QuestType.MANA_END)
                    {
                        List<BMNet.InventoryData> list = new List<BMNet.InventoryData>();

                        SDataItem spt_itm = Player.Instance.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);

                        BMNet.InventoryData data1 = new BMNet.InventoryData();
                        // Each listed weapon type maps to its own item index; any other type falls
                        // back to the same index as AXE.
                        switch (spt_itm.Type)
                        {
                            case BMNet.ItemType.SWORD:
                                data1.item_index = 30609;
                                break;
                            case BMNet.ItemType.AXE:
                                data1.item_index = 35609;
                                break;
                            case BMNet.ItemType.HAMMER:
                                data1.item_index = 40609;
                                break;
                            case BMNet.ItemType.SPEAR:
                                data1.item_index = 45609;
                                break;
                            case BMNet.ItemType.CROSSBOW:
                                data1.item_index = 50059;
                                break;
                            case BMNet.ItemType.SCEPTER:
                                data1.item_index = 51059;
                                break;
                            default:
                                data1.item_index = 35609;
                                break;
                        }

                        // The weapon entry is added first, so it precedes the six fixed entries in
                        // the list handed to SetItems.
                        list.Add(data1);

                        BMNet.InventoryData data2 = new BMNet.InventoryData();
                        data2.item_index = 55150;

                        BMNet.InventoryData data3 = new BMNet.InventoryData();
                        data3.item_index = 60150;

                        BMNet.InventoryData data4 = new BMNet.InventoryData();
                        data4.item_index = 65150;

                        BMNet.InventoryData data5 = new BMNet.InventoryData();
                        data5.item_index = 70150;

                        BMNet.InventoryData data6 = new BMNet.InventoryData();
                        data6.item_index = 75150;

                        BMNet.InventoryData data7 = new BMNet.InventoryData();
                        data7.item_index = 25000;

                        list.Add(data2);
                        list.Add(data3);
                        list.Add(data4);
                        list.Add(data5);
                        list.Add(data6);
                        list.Add(data7);

                        playerSpawner.SetItems(list);
                    }
                    else
                    {
                        // Every other quest type uses the player's currently equipped items
                        // unchanged.
                        playerSpawner.SetItems(Player.Instance.InvenMgr.GetEquippedItems());
                    }

                    // When spawning returns null, the reset and camera hookup are skipped.
                    localPlayer = SpawnPlayer(0);

                    if (localPlayer != null)
                    {
                        localPlayer.Reset();

                        // The camera is bound only if the main camera carries a CameraMan
                        // component.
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
        /// With the core initialized, play is deferred: a prologue popup shows the localized
        /// PROPHECY text and OnStoryQuest starts the quest when it closes. Without it, the base
        /// start runs at once.
        /// </summary>
        protected override void StartQuest()
        {
            if (GameCore.IsInitialized)
            {
                var popup = PopupMgr.AddPopup(PopupType.PROLOGUE, OnStoryQuest);
                popup.SetData(new string[]{ Util.LocalizedContentsString("PROPHECY") });
            }
            else
            {
                base.StartQuest();
            }
        }

        /// <summary>
        /// Popup callback; the answer flag is ignored, so any way of closing the prologue starts
        /// the quest. The start animation plays only when quest data exists, and the HUD is shown
        /// before the base start.
        /// </summary>
        void OnStoryQuest(bool _is_ok)
        {
            if (GameMgr.game_data != null)
            {
                playerSpawner.PlayStartAnimation();
            }

            PlayerHUD.Instance.VisibleHUD();

            base.StartQuest();
        }
        
        /// <summary>
        /// Marks the game as playing and starts the one-second timer coroutine only when the core
        /// is initialized; no base method is called here.
        /// </summary>
        protected override void OnStartPlay()
        {
            curProcess = GameProcess.Play;

            if (GameCore.IsInitialized)
            {
                StartCoroutine(CheckTime());
            }
        }

        /// <summary>
        /// Ticks once a second while in Play, counting elapsed and play time only while the player
        /// lives. Example: with limit_time 300 the player is killed on the 300th live tick and the
        /// loop ends. It also ends when the player dies or the process reaches WaitEnd or End; in
        /// any other state it keeps waiting without counting.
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
        /// Cancels any open revive offer. Then, with the core initialized and only if not already
        /// at End, it switches to End and sends the recorder and achievements; OnSuccessStoryQuest
        /// handles the reply. The End check keeps a second call from reporting twice.
        /// </summary>
        protected override System.Collections.IEnumerator SuccessQuest()
        {
            PopupMgr.CancelRevive();
            
            if (GameCore.IsInitialized)
            {
                if (curProcess != GameProcess.End)
                {
                    curProcess = GameProcess.End;

					List<Achievement> achievements = new List<Achievement>();

					AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
					if (achievement_mgr != null)
					{
						// OnEndQuest is flagged true for success; without an AchievementMgr the
						// list goes out empty.
						achievements.AddRange(achievement_mgr.OnEndQuest(recorder, GameMgr.game_data.QuestType, true));
					}

                    WebController.Instance.SuccessQuest(recorder, achievements, OnSuccessStoryQuest);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Handles the success reply: adds the returned items to the inventory, applies achievement
        /// updates, fades the music over three seconds and shows the prologue-end popup, whose
        /// close calls ExitQuest. It then records the clear under the CLEARQUEST key, mapping quest
        /// index to the highest cleared level.
        /// </summary>
        protected void OnSuccessStoryQuest<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();
            
            var response = data as BMNet.Res_SuccessQuest;
            Player.Instance.InvenMgr.AddItems(response.total_remain_items);

            this.OnSuccess(response.achieve_update_datas);

            PopupMgr.CancelRevive();
            if (bgmMgr != null)
            {
                bgmMgr.StopAll(3f);
            }
            
            Popup successPopup = PopupMgr.AddPopup(PopupType.PROLOGUEEND, ExitQuest);
            successPopup.SetData(new string[]{ Util.LocalizedContentsString("PROLOGUESUCCESS") });

            // Three cases follow: a stored level below the current one is raised, a missing entry
            // is added, and with no saved dictionary a new one is created. A stored level at or
            // above the current one leaves the save data and toasts untouched.
            Dictionary<int, int> completeData = null;
            SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out completeData);

            int tmpQuestLevel = 0;
            if (completeData != null)
            {
                if (completeData.TryGetValue(GameMgr.game_data.Index, out tmpQuestLevel))
                {
                    // Example: stored level 1 with current level 2 updates the entry to 2 and
                    // announces follow-ups; stored 2 with current 2 does nothing.
                    if (tmpQuestLevel < GameMgr.game_data.QuestLevel)
                    {
                        // Quest index 20063 also reports a clear-all to GameCore with the cleared
                        // level.
                        if (GameMgr.game_data.Index == 20063)
                        {
                            GameCore.SendClearAllQuest(GameMgr.game_data.QuestLevel);
                        }

                        completeData[GameMgr.game_data.Index] = GameMgr.game_data.QuestLevel;
                        SaveDataMgr.WriteUserData<int, int>("?tag=CLEARQUEST", completeData);

                        // Every quest whose prerequisite is this index and level is announced with
                        // a toast; if it lies in another act or difficulty, that act or level is
                        // also written to save data.
                        foreach (SDataQuest quest in SystemDataMgr.Instance.QuestMgr.GetAllQuest() )
                        {
                            if (quest.PrevIndex == GameMgr.game_data.Index && quest.PrevLevel == GameMgr.game_data.QuestLevel)
                            {
                                if (GameMgr.game_data.Act != quest.Act)
                                {
                                    SaveDataMgr.WriteUserData<int>("?tag=OPENNEWACT", quest.Act);
                                }
                                if (GameMgr.game_data.QuestLevel != quest.QuestLevel)
                                {
                                    SaveDataMgr.WriteUserData<int>("?tag=OPENNEWDIFFICULTY", quest.QuestLevel);
                                }
                                CampMgr.toasts.Enqueue(string.Format(Util.LocalizedContentsString("OPENQUEST")
                                                                     , string.Format(Util.LocalizedNameString(quest.Index.ToString())
                                                                                     , Util.LocalizedNameString(Util.AppendString(new object[] { "QUESTLEVEL", quest.QuestLevel })))));
                            }
                        }
                    }
                }
                else
                {
                    if (GameMgr.game_data.Index == 20063)
                    {
                        GameCore.SendClearAllQuest(GameMgr.game_data.QuestLevel);
                    }

                    completeData.Add(GameMgr.game_data.Index, GameMgr.game_data.QuestLevel);
                    SaveDataMgr.WriteUserData<int, int>("?tag=CLEARQUEST", completeData);

                    foreach (var quest in SystemDataMgr.Instance.QuestMgr.GetAllQuest())
                    {
                        if (quest.PrevIndex == GameMgr.game_data.Index && quest.PrevLevel == GameMgr.game_data.QuestLevel)
                        {
                            if (GameMgr.game_data.Act != quest.Act)
                            {
                                SaveDataMgr.WriteUserData<int>("?tag=OPENNEWACT", quest.Act);
                            }
                            if (GameMgr.game_data.QuestLevel != quest.QuestLevel)
                            {
                                SaveDataMgr.WriteUserData<int>("?tag=OPENNEWDIFFICULTY", quest.QuestLevel);
                            }
                            CampMgr.toasts.Enqueue(string.Format(Util.LocalizedContentsString("OPENQUEST")
                                                                 , string.Format(Util.LocalizedNameString(quest.Index.ToString())
                                                                                 , Util.LocalizedNameString(Util.AppendString(new object[] { "QUESTLEVEL", quest.QuestLevel })))));
                        }
                    }
                }
            }
            else
            {
                // A new dictionary is started here; follow-up quests in this case only get toasts,
                // without the act or difficulty entries written in the other branches.
                if (completeData == null)
                {
                    completeData = new Dictionary<int, int>();
                }
                completeData.Add(GameMgr.game_data.Index, GameMgr.game_data.QuestLevel);
                SaveDataMgr.WriteUserData<int, int>("?tag=CLEARQUEST", completeData);

                foreach (var quest in SystemDataMgr.Instance.QuestMgr.GetAllQuest())
                {
                    if (quest.PrevIndex == GameMgr.game_data.Index && quest.PrevLevel == GameMgr.game_data.QuestLevel)
                    {
                        CampMgr.toasts.Enqueue(string.Format(Util.LocalizedContentsString("OPENQUEST")
                                                             , string.Format(Util.LocalizedNameString(quest.Index.ToString())
                                                                             , Util.LocalizedNameString(Util.AppendString(new object[] { "QUESTLEVEL", quest.QuestLevel })))));
                    }
                }
            }

            // Persists all the writes above in one save.
            SaveDataMgr.SaveUserData();

            // Stores the first follow-up quest of type MANA_END, BOSS_KILL or ARENA_GAME in the
            // static GameMgr.QuestData; if none qualifies, QuestData keeps its previous value.
            foreach (var quest in SystemDataMgr.Instance.QuestMgr.GetAllQuest() )
            {
                if (quest.PrevIndex == GameMgr.game_data.Index && quest.PrevLevel == GameMgr.game_data.QuestLevel)
                {
                    if (quest.QuestType == BMNet.QuestType.MANA_END
                        || quest.QuestType == BMNet.QuestType.BOSS_KILL
                        || quest.QuestType == BMNet.QuestType.ARENA_GAME)
                    {
                        GameMgr.QuestData = quest;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards achievement updates only when the list is non-empty and an AchievementMgr
        /// exists; update_datas must not be null, since Count is read first.
        /// </summary>
        protected override void OnSuccess(List<BMNet.MyAchievementData> update_datas)
        {
            if (update_datas.Count > 0)
            {
                AchievementMgr mgr = Player.Instance.AchievementMgr;
                if (mgr != null)
                {
                    mgr.UpdateAchievements(update_datas);
                }
            }
        }

        /// <summary>
        /// Passes false to the base exit whatever is_ok was and restores normal time scale. With
        /// the core initialized it also resets the inventory preset to -1, marks End, clears the
        /// static response and quest data and loads the camp scene.
        /// </summary>
        public override void ExitQuest(bool is_ok)
        {
            base.ExitQuest(false);
            Time.timeScale = 1f;
            
            if (GameCore.IsInitialized)
            {
                Player.Instance.InvenMgr.preset = -1;
                curProcess = GameProcess.End;
                GameMgr.response = null;
                GameMgr.game_data = null;

                SceneMgr.Instance.LoadScene(SCENE_ID.Scene_Camp, true);
            }
        }

        /// <summary>
        /// Offers a revive popup listing the dropped items while the recorder's revive count is
        /// below the quest's limit; at the limit RevivePlayer(false) is called directly.
        /// </summary>
        protected override void OnEndPlayerDie()
        {
            if (recorder.ReviveCount < GameMgr.game_data.ReviveLimit)
            {
                var popup = PopupMgr.AddPopup(PopupType.REVIVE, RevivePlayer);
                StopCoroutine(CheckTime());
                popup.SetData(recorder.DropItems);
            }
            else
            {
                RevivePlayer(false);
            }
        }

        /// <summary>
        /// Moves to WaitEnd once no key mothers remain, which also ends the CheckTime loop.
        /// </summary>
        protected override void OnKeyMotherEnd()
        {
            if (Key_Mothers.Count == 0)
            {
                curProcess = GameProcess.WaitEnd;
            }
        }

        /// <summary>
        /// Reports failure once: only from Play or WaitEnd, switching to End first so repeat calls
        /// are ignored, with achievements flagged as a failure. OnFailStoryQuest exits the quest
        /// when the reply arrives.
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

                    WebController.Instance.FailQuest(recorder, achievements, OnFailStoryQuest);
                }
            }
        }

        protected void OnFailStoryQuest<T>(T data)
        {
            PlayerHUD.Instance.ClearToast();

            ExitQuest(false);
        }

        /// <summary>
        /// Moves the local player to warpPoint when one is assigned; subclasses may override it.
        /// </summary>
        protected virtual void WarpToPoint()
        {
            if (warpPoint != null)
            {
                localPlayer.Warp(warpPoint);
            }
        }
    }
}
