/*
 * Fills the quest guide panel from one quest table row and starts that quest with an equipment
 * preset chosen by the player. Init writes each child control by its name: monster icons, drop
 * item entries, sub-quest reward texts, experience and gold scaled by player level, and
 * recommended stats. It then stores the selected act, quest and level in user save data and
 * restores the preset last used for this quest. NextPreset and PreviousPreset cycle select_slot,
 * and SetPreset pushes it into the player's inventory manager, where OnCreateQuest reads it back
 * and saves it per quest index before GameMgr receives the quest and the server response. Clear
 * resets the preset to -1, unloads the monster icons and removes the drop item controls.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    /** @brief 퀘스트 가이드 */
    public class QuestGuide : MonoBehaviour
    {
        /*--------------------------------------------------------------------------*/
        #region << Variables >>
        public dfPanel panel;                //!< 퀘스트 가이드 판넬
        public dfLabel questName;            //!< 퀘스트 이름
        /// <summary>
        /// Each direct child is one monster slot; its children named "Icon" and "Label" are filled,
        /// and any other child is only shown or hidden.
        /// </summary>
        public dfScrollPanel monsters;       //!< 몬스터 리스트 판넬
        public dfScrollPanel items;          //!< 아이템 리스트 판넬
        /// <summary>
        /// Children are matched by the names SubQuest1 to SubQuest3 and Reward1 to Reward3;
        /// children with other names are left untouched.
        /// </summary>
        public dfPanel subQuests;            //!< SubQuest 0~2
        /// <summary>
        /// Children are matched by the names Exp, Gold, LimitTime and GuildFame.
        /// </summary>
        public dfPanel questInfo;            //!< 경험치, 골드, 제한시간
        /// <summary>
        /// Children are matched by the names RecommendAttack, RecommendDefense and RecommendLv.
        /// </summary>
        public dfPanel battleInfo;           //!< 추천 공격, 추천 방어, 추천 레벨
        public dfLabel presetName;           //!< 프로셋 이름
        /// <summary>
        /// Enabled or disabled at the end of Init from the previous-quest clear rule.
        /// </summary>
        public dfControl start;              //!< 시작 버튼
        
        // 현재 처리중인 퀘스트 테이블 정보
        private SDataQuest quest;

        /// <summary>
        /// -1 selects no preset, meaning the equipment currently in the inventory; 0 to PresetCount
        /// - 1 select a saved preset. NextPreset and PreviousPreset wrap through -1.
        /// </summary>
        private int select_slot = -1;   //!< 가이드상 프리셋 인덱스
        #endregion

        /*--------------------------------------------------------------------------*/
        #region << Init Functions >>
        /*! @brief 초기화 */
        public void Init(SDataQuest quest)
        {
            // Kept so that Clear, CreateQuest and OnCreateQuest can use the same quest; Clear
            // nulls it, which makes a later Clear stop right after resetting the preset.
            this.quest = quest;
            panel.IsVisible = true;

            // 퀘스트 이름
            string str = Util.LocalizedNameString(quest.Index.ToString());
            // The localized quest name is a format string whose {0} receives the localized name of
            // the key built from "QUESTLEVEL" and the quest level.
            questName.Text = string.Format(str, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", quest.QuestLevel)));

            // 몬스터
            int monsters_count = monsters.Controls.Count;
            for (int i = 0; i < monsters_count; ++i)
            {
                // This local shadows the panel field. Each slot picks its monster by its own
                // ZOrder, not by its position in Controls, so a slot with ZOrder 2 shows
                // quest.Monsters[2].
                dfControl panel = monsters.Controls[i];
               
                // Index 0 hides every child of the slot. It comes either from the table itself or
                // from a ZOrder past the end of Monsters, for example ZOrder 3 with a 3-entry
                // array.
                int monster_index = 0;
                if (quest.Monsters.Length > panel.ZOrder)
                    monster_index = quest.Monsters[panel.ZOrder];

                // Looked up even for index 0, but data is read only in the visible branch below.
                SDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(monster_index);
                int panel_count = panel.Controls.Count;
                for (int j = 0; j < panel_count; ++j)
                {
                    dfControl control = panel.Controls[j];
                    if (monster_index == 0)
                        control.IsVisible = false;
                    else
                    {
                        control.IsVisible = true;
                        switch (control.name)
                        {
                            case "Icon":
                                dfTextureSprite sprite = control as dfTextureSprite;
                                // Clear unloads these textures by the same "UI/Monster/" + Icon
                                // path, so the path must be built the same way in both places.
                                sprite.Texture = ResourcesMgr.LoadResource(Util.AppendString("UI/Monster/", data.Icon)) as Texture2D;
                                sprite.Tooltip = Util.LocalizedTooltipString(data.Localize.ToString());
                                break;

                            case "Label":
                                dfLabel label = control as dfLabel;
                                label.Text = Util.LocalizedNameString(data.Localize);
                                break;
                        }
                    }
                }
            } 
            
            // 드랍아이템
            GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/DropItem") as GameObject;
            // The loaded prefab is instantiated once for each drop item found below.
            int DropItem_count = quest.DropItems.Length;
            for(int i = 0;i < DropItem_count; ++i)
            {
                // The loop ends at the first drop item with no table row, so entries after it are
                // not shown even if they exist.
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(quest.DropItems[i], true);
                if (item == null)
                    break;

                // New entries are appended to the scroll panel and are not removed here; only
                // Clear empties the list, so Init should follow a Clear to avoid duplicates.
                dfControl control = items.AddPrefab(prefab);
                control.AllowSignalEvents = false;

                ButtonDataBinding script = control.GetComponent<ButtonDataBinding>();
                script.data = item;
                // Clicking an entry passes the bound SDataItem to ViewInfo, which opens the camp
                // item information view; Clear closes that view.
                script.click_binding = ViewInfo;
                // One grade colour is shared by the Name and Grade labels of the entry.
                Color32 color = Util.GetItemGradeColor(item.Grade);

                int item_control_count = control.Controls.Count;
                for(int j = 0; j < item_control_count; ++j)
                {
                    dfControl item_control = control.Controls[j];
            
                    switch(item_control.name)
                    {
                        case "Icon":
                            dfSprite icon = item_control as dfSprite;
                            icon.SpriteName = item.IconName;
                         break;

                            case "IconBack":
                           dfSprite iconBack = item_control as dfSprite;
                           iconBack.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                           break;

                       case "Name":
                           dfLabel name = item_control as dfLabel;
                           name.Text = Util.LocalizedNameString(item.Localize);
                           name.Color = color;
                            break;

                        case "Grade":
                         dfLabel grade = item_control as dfLabel;
                         grade.Text = Util.GetItemGradeString(item.Grade, 0);
                           grade.Color = color;
                            break;

                        case "Step":
                          // Only weapons and armor show a step label; for any other category it is
                          // hidden.
                          if(item.Category == ItemCategory.Weapon || item.Category == ItemCategory.Armor)
                          {
                              item_control.IsVisible = true;
                              dfLabel step = item_control as dfLabel;
                              step.Text = Util.GetItemGradeStep(item.Step);
                         }
                         else
                              item_control.IsVisible = false;
                         break;
                    }
                }
            }

                       
            // 서브 퀘스트 조건
            int sub_count = subQuests.Controls.Count;
            for (int i = 0; i < sub_count; ++i)
            {
                dfControl sub = subQuests.Controls[i];
                switch (sub.name)
                {
                    case "SubQuest1":
                        dfLabel subQuest1 = sub as dfLabel;
                        subQuest1.Text = Util.LocalizedNameString(quest.SubQuest1.ToString());
                        break;

                    case "SubQuest2":
                        dfLabel subQuest2 = sub as dfLabel;
                        subQuest2.Text = Util.LocalizedNameString(quest.SubQuest2.ToString());
                        break;

                    case "SubQuest3":
                        dfLabel subQuest3 = sub as dfLabel;
                        subQuest3.Text = Util.LocalizedNameString(quest.SubQuest3.ToString());
                        break;

                    case "Reward1":
                        dfLabel reward1 = sub as dfLabel;

                        // Each Reward label uses the first achievement found for its sub-quest id.
                        // Its RewardAmount, passed through ReviseFloatError with 2, fills the
                        // localized contents string; a null or empty result blanks the label.
                        List<SDataAchievement> ac1 = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest1);
                        if (ac1 != null && ac1.Count > 0)
                        {
                            reward1.Text = string.Format(
                                Util.LocalizedContentsString(quest.SubQuest1.ToString()),
                                Util.ReviseFloatError(ac1[0].RewardAmount, 2));
                        }
                        else
                            reward1.Text = string.Empty;
                        break;

                    case "Reward2":
                        dfLabel reward2 = sub as dfLabel;

                        List<SDataAchievement> ac2 = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest2);
                        if (ac2 != null && ac2.Count > 0)
                        {
                            reward2.Text = string.Format(
                                Util.LocalizedContentsString(quest.SubQuest2.ToString()),
                                Util.ReviseFloatError(ac2[0].RewardAmount, 2));
                        }
                        else
                            reward2.Text = string.Empty;
                        break;

                    case "Reward3":
                        dfLabel reward3 = sub as dfLabel;

                        List<SDataAchievement> ac3 = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest3);
                        if (ac3 != null && ac3.Count > 0)
                        {
                            reward3.Text = string.Format(
                                Util.LocalizedContentsString(quest.SubQuest3.ToString()),
                                Util.ReviseFloatError(ac3[0].RewardAmount, 2));
                        }
                        else
                            reward3.Text = string.Empty;
                        break;
                }
            } 

            // 경험치, 골드, 제한시간
            prefab = null;
            // revise is a fraction that grows experience and gold by value * revise before
            // flooring. For example, EXP 1003 with revise 0.1 gives 1103.3, shown as 1103.
            float revise = Util.GetPlayerLevelRevise(quest.RecommendLevel);

            int questInfo_count = questInfo.Controls.Count;
            for(int i = 0; i < questInfo_count; ++i)
            {
                dfControl info = questInfo.Controls[i];               
                switch(info.name)
                {
                    case "Exp":
                        dfLabel exp = info as dfLabel;

                        float new_exp = quest.EXP;
                        // When revise is 0 the base experience is shown without scaling or
                        // flooring.
                        if (revise != 0.0f)
                        {
                            new_exp += new_exp * revise;
                            new_exp = Mathf.Floor(new_exp);
                        }

                        exp.Text = Util.ConvertNumberForm(new_exp);
                        break;

                    case "Gold":
                        dfLabel gold = info as dfLabel;

                        float new_gold = quest.Gold;
                        // Zero gold is skipped; otherwise the same scale-and-floor as experience
                        // is applied.
                        if (new_gold != 0.0f)
                        {
                            new_gold += new_gold * revise;
                            new_gold = Mathf.Floor(new_gold);
                        }

                        gold.Text = Util.ConvertNumberForm(new_gold);
                        break;

                    case "LimitTime":
                        dfLabel time = info as dfLabel;
                        time.Text = Util.ConvertDetailTimeString(quest.LimitTime);
                        break;

                    case "GuildFame":
                        dfLabel guildFame = info as dfLabel;
                        guildFame.Text = Util.ConvertNumberForm(quest.EarnGuildFame);
                        break;
                }
            }

            // 추천 공격, 방어, 레벨
            int battle_count = battleInfo.Controls.Count;
            for (int i = 0; i < battle_count; ++i)
            {
                dfControl battle = battleInfo.Controls[i];
                switch (battle.name)
                {
                    case "RecommendAttack":
                        dfLabel recommendAttack = battle as dfLabel;

                        // RecommendAttack must have at least one entry. A second name is appended
                        // after ", " only when the array has exactly two entries, so {A, B} shows
                        // "A, B" while three entries show just A.
                        recommendAttack.Text = string.Format(
                            Util.LocalizedContentsString("RECOMMENDATTACK"),
                            Util.LocalizedNameString(quest.RecommendAttack[0]),
                            quest.RecommendAttack.Length != 2 ? string.Empty :
                                Util.AppendString(", ", Util.LocalizedNameString(quest.RecommendAttack[1])));

                        break;

                    case "RecommendDefense":
                        dfLabel recommendDefense = battle as dfLabel;

                        // Same one-or-two-name rule as the attack text, applied to
                        // RecommendDefense.
                        recommendDefense.Text = string.Format(
                            Util.LocalizedContentsString("RECOMMENDDEFENSE"),
                            Util.LocalizedNameString(quest.RecommendDefense[0]),
                            quest.RecommendDefense.Length != 2 ? string.Empty :
                                Util.AppendString(", ", Util.LocalizedNameString(quest.RecommendDefense[1])));

                        break;

                    case "RecommendLv":
                        dfLabel recommendLevel = battle as dfLabel;

                        int level = quest.RecommendLevel;
                        // A player at or above the recommended level sees white text; a lower
                        // level turns it red.
                        if (Player.Instance.Level >= level)
                        {
                            // 레벨업으로 보정값
                            recommendLevel.Color = Color.white; 
                        }
                        else
                        {
                            // 적색으로 변경
                            recommendLevel.Color = new Color32(178, 52, 47, 255);
                        }

                        recommendLevel.Text = string.Format(
                            Util.LocalizedContentsString("RECOMMENDLEVEL"), level);
                        break;
                }
            }

            // The selected act, quest and level are saved each time the guide opens, using the
            // same keys that QuestInformation.OnCreateQuest writes.
            SaveDataMgr.WriteUserData<int>("?tag=SELECTACT", quest.Act);
            SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTINDEX", quest.Index);
            SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTLEVEL", quest.QuestLevel);
            SaveDataMgr.SaveUserData();

            // 마지막 사용 프리셋 플레이어에 적용
            Dictionary<int, int> last_preset = null;
            // LASTUSEDPRESET maps quest index to preset slot and is written by OnCreateQuest. If
            // the load fails, select_slot keeps whatever value it already had; if the map has no
            // entry for this quest, the slot becomes -1.
            if (SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out last_preset))
            {
                // 위 구문에선 설정을 못했으므로 퀘스트에 맞는 프리셋을 설정해준다.
                if (!last_preset.TryGetValue(quest.Index, out select_slot))
                    select_slot = -1;  
            }

            // Runs only after select_slot is settled, so the inventory manager's preset and the
            // shown preset name agree.
            SetPreset();

            // 튜토리얼 중이라면 다음으로 넘어가준다.
            if (CampMgr.Instance.IsTutorial)
                CampMgr.Instance.NextTutorialOverlay();

            // Start is enabled for quest 20001 at level 1, for quests whose PrevIndex is 0, or
            // when the previous quest at PrevLevel is cleared.
            start.IsEnabled = (quest.Index == 20001 && quest.QuestLevel == 1) ||
                quest.PrevIndex == 0 || Util.IsClearedQuest(quest.PrevIndex, quest.PrevLevel);
        }

        // 다음 프리셋 
        public void NextPreset()
        {
            // Forward cycle with PresetCount 3: -1 → 0 → 1 → 2 → -1. With PresetCount 0 the slot
            // stays -1.
            if (select_slot < Player.Instance.InvenMgr.PresetCount - 1)
                ++select_slot;
            else
                select_slot = -1;

            SetPreset();
        }

        // 이전 프리셋
        public void PreviousPreset()
        {
            // Backward cycle with PresetCount 3: -1 → 2 → 1 → 0 → -1.
            if (select_slot == -1)
                select_slot = Player.Instance.InvenMgr.PresetCount - 1;
            else
                --select_slot;

            SetPreset();
        }

        // 프리셋 설정
        public void SetPreset()
        {
            // 필드에서 처리하기 쉬우라고 플레이어가 가지고 있도록 한다.
            Player.Instance.InvenMgr.preset = select_slot;

            // ItemPreset is read after preset is assigned, so it reflects the new slot; a null set
            // shows the localized DEFAULTPRESET name.
            ItemSet set = Player.Instance.InvenMgr.ItemPreset;
            if (set == null)
                presetName.Text = Util.LocalizedNameString("DEFAULTPRESET");
            else
                presetName.Text = set.GetName();
        }

        /*! @brief 가이드 파괴 */
        public void Clear()
        {
            // 닫을 때 인벤토리로 되돌려놔줘야 하므로 -1로 설정한다.
            Player.Instance.InvenMgr.preset = -1;

            // The preset is reset before this early return, so it happens even when Init never ran
            // or Clear is called twice.
            if (quest == null)
                return;
        
            panel.IsVisible = false;
            // Every non-zero entry of quest.Monsters is unloaded by icon path; entries with no
            // monster table row are skipped.
            int monster_count = quest.Monsters.Length;
            for (int i = 0; i < monster_count; ++i)
            {
                int monster_index = quest.Monsters[i];
                if (monster_index == 0)
                    continue;

                SDataMonster data = SystemDataMgr.Instance.MonsterMgr.Find(quest.Monsters[i]);
                if (data != null)
                    ResourcesMgr.UnLoadResource(Util.AppendString("UI/Monster/", data.Icon));
            }

            // Removes the drop item entries that Init added under the items scroll panel.
            Util.AllRemoveChildControl(items);
            // Also stops coroutines on this component and closes any item information view that a
            // drop item click opened.
            quest = null;            
            this.StopAllCoroutines();

            CampMgr.Instance.CloseItemInformation();
        }
        #endregion

        /*--------------------------------------------------------------------------*/
        #region << Callback Functions >>
        ///! 퀘스트 생성
        public void CreateQuest()
        {
            // 처음 퀘스트 제외 전 퀘스트 클리어 확인
            if (quest.Index != 20001 || quest.QuestLevel != 1)
            {
                // 클리어하지 못했다면 이동 불가
                if (!Util.IsClearedQuest(quest.PrevIndex, quest.PrevLevel))
                    return;
            }

            // 튜토리얼 과정이 아닐 경우 건물 체크
            if (!CampMgr.Instance.IsTutorial)
            {
                // Outside the tutorial, a full inventory shows a toast and stops the request;
                // during the tutorial this check is skipped.
                if (Player.Instance.InvenMgr.IsMax)
                {
                    // 인벤토리가 부족하면 들어갈 수 없음.
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
                    return;
                }
            }

            // The quest level is sent as a byte. The request completes asynchronously, and
            // OnCreateQuest runs with the server response.
            WebController.Instance.CreateQuest(
                quest.Index, (byte)quest.QuestLevel, OnCreateQuest);
        }

        // 생성 씬으로 넘어간다.
        void OnCreateQuest<T>(T data)
        {
            // A data value of any other type yields null, which is still passed on to GameMgr.
            Res_CreateQuest response = data as Res_CreateQuest;

            // 퀘스트에 맞는 프리셋으로 사용
            Dictionary<int, int> preset;
            // Preset -1 removes this quest's entry from the saved map. Any other slot inserts or
            // overwrites it; for example, slot 1 on quest 20003 stores map[20003] = 1, which the
            // next Init restores.
            if (Player.Instance.InvenMgr.preset == -1)
            {
                // 프리셋을 인벤으로 한 상태에서 종료한 것. 벗고 있다는 것.
                // 만약 세이브가 있다면 기존의 세이브 지워줌
                if (SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out preset))
                {
                    if (preset.ContainsKey(quest.Index))
                        preset.Remove(quest.Index);
                }
                else
                    preset = new Dictionary<int, int>(); // 없으면 만들기만 함

            }
            else
            {
                // 이건 세이브 여부 체크해서 갱신 후 세이브
                if (SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out preset))
                {
                    // 이전에 같은 퀘스트를 했던 기록이 있나?
                    if (preset.ContainsKey(quest.Index))
                    {
                        // 있으니까 프리셋 데이터 갱신
                        preset[quest.Index] = Player.Instance.InvenMgr.preset;
                    }
                    else
                    {
                        // 없으니까 새롭게 저장 목록에 갱신
                        preset.Add(quest.Index, Player.Instance.InvenMgr.preset);
                    }
                }
                else
                {
                    // 이전에 출격한 기록이 없으니까 세이브 목록에 추가
                    preset = new Dictionary<int, int>();
                    // First save: the map starts with just this quest's slot.
                    preset.Add(quest.Index, Player.Instance.InvenMgr.preset);
                }
            }

            // The map is written and saved before the scene change, so the mapping outlives it.
            SaveDataMgr.WriteUserData<int, int>("?tag=LASTUSEDPRESET", preset);
            SaveDataMgr.SaveUserData();       

            // 전투씬 이동에 필요한 정보 설정
            GameMgr.QuestData = quest;
            // GameMgr's quest and response are both set before GoToGame leaves the camp.
            GameMgr.response = response;
            
            // 퀘스트에서 전투로 넘어가야할 때
            CampMgr.Instance.GoToGame();
        }

        /*! @brief 닫기 */
        public void Close()
        {
            // Closing is the same as Clear: the preset is reset and the guide's contents are
            // released.
            Clear();
        }

        /*! @brief 아이템 정보 출력 */
        public void ViewInfo<T>(T data)
        {
            // Receives the item bound to a drop item entry through click_binding.
            CampMgr.Instance.ItemInformation(data);
        }
        #endregion
    }
}
