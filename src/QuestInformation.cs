/*
 * Shows one quest's entry in an expanded or collapsed layout and starts that quest from it.
 * SetInformation rebuilds the rank map from the player's clear records and keeps the quest.
 * SetInfo then shows, hides and fills each direct child control by its name for the chosen layout,
 * while SetTexture assigns the quest art and boss art separately. Whether the rank sprite or the
 * first-clear rewards show depends on whether ranks holds the quest's level. A new-quest particle
 * is created once and afterwards only toggled. CreateQuest acts only when expanded and inventory
 * has room; its server callback saves the selection, restores the quest's last preset and moves to
 * the game scene.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    /** @brief 퀘스트 상세 정보 */
    public class QuestInformation : MonoBehaviour
    {
        /*--------------------------------------------------------------------------*/
        #region << Variables >>
        public dfControl control;                   //!< 퀘스트 상세 정보 판넬
        /// <summary>
        /// Set by SetInformation and read by SetInfo, CreateQuest, OnCreateQuest and OnQuestGuide.
        /// </summary>
        private SDataQuest cur_quest;               //!< 입력으로 들어온 퀘스트 데이터
        /// <summary>
        /// Maps quest level to clear rank, holding only non-zero ranks, so a key's presence means
        /// that level was cleared.
        /// </summary>
        private Dictionary<byte, byte> ranks = new Dictionary<byte, byte>();  //!< 내 퀘스트 정보
        /// <summary>
        /// Created lazily in SetInfo, then only shown or hidden; Clear and the collapsed layout
        /// hide it.
        /// </summary>
        private GameObject particle;                //!< 파티클
        /// <summary>
        /// Expanded state from the last SetInformation call; CreateQuest does nothing while it is
        /// false.
        /// </summary>
        private bool is_open = false;               //!< 퀘스트로 가능한가?
        #endregion

        /*--------------------------------------------------------------------------*/
        #region << Init Functions >>
        /*! @brief 상세정보 설정 */
        public void SetInformation(SDataQuest quest, MyQuestData my_quest, bool open, byte order)
        {
            is_open = open;

            // 내 정보 검사
            ranks.Clear();
            // A null my_quest leaves ranks empty, so the quest shows as uncleared with the
            // new-quest particle and any first-clear rewards.
            if (my_quest != null)
            {
                int count = my_quest.clear_rank_info.Count;
                for (int i = 0; i < count; ++i)
                {
                    QuestRankData rank_data = my_quest.clear_rank_info[i];
                    if (rank_data.clear_Rank == 0)
                        continue;

                    // Dictionary.Add throws on a key already present, so clear_rank_info must not
                    // hold two non-zero entries for the same quest level.
                    ranks.Add(rank_data.quest_level, rank_data.clear_Rank);
                }
            }

            cur_quest = quest;
            // SetInfo reads the ranks and cur_quest just assigned above, so both assignments must
            // stay before this call.
            SetInfo(open, order);
        }

        /*! @brief 텍스쳐 설정 */
        public void SetTexture(Texture2D texture, Texture boss)
        {
            // Only the first two texture sprites under control are examined, and each is matched
            // by name.
            dfTextureSprite[] sprites = control.GetComponentsInChildren<dfTextureSprite>();
            for (int i = 0; i < 2; ++i)
            {
                dfTextureSprite sprite = sprites[i];

                switch (sprite.name)
                {
                    case "Sprite":
                        sprite.Texture = texture;
                        break;

                    case "Boss":
                        // continue moves to the next sprite, so a null boss leaves the Boss
                        // sprite's previous texture and size.
                        if (boss == null)
                            continue;

                        sprite.Texture = boss;
                        // Height is fixed first and Width is derived from it as Height /
                        // boss.height * 256; a 512-high boss texture gets Height 690, any other
                        // height gets 350.
                        if (boss.height == 512)
                        {
                            sprite.Height = 690;
                            sprite.Width = sprite.Height / boss.height * 256; 
                        }
                        else
                        {
                            sprite.Height = 350;
                            sprite.Width = sprite.Height / boss.height * 256; 
                        }
                        break;
                }
            }
        }

        /*! @brief 정보 입력 */
        private void SetInfo(bool open, byte order)
        {
            // Only direct children are visited. The expanded layout fills detail controls and
            // shows everything not named below, while the collapsed layout shows only Title,
            // FirstClear, Sprite, Boss and Terms.
            int count = control.Controls.Count;
            for (int i = 0; i < count; ++i)
            {
                dfControl contrnol = control.Controls[i];

                // 펼침 상태에 따라서 출력 데이터 달라짐
                if (open)
                {
                    switch (contrnol.name)
                    {
                        case "Title":
                            contrnol.IsVisible = true;
                            dfLabel title = contrnol as dfLabel;
                            title.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
                            break;

                        case "Sprite":
                            contrnol.IsVisible = true;

                            // 튜토리얼에 사용되는 코드
                            if (CampMgr.Instance.IsTutorial)
                            {
                                // In the tutorial, the overlay plays on the Sprite control only
                                // when the current tutorial step is paired here with this quest's
                                // index.
                                if ((CampMgr.Instance.Tutorial_Index == 187020 && cur_quest.Index == 20002) ||
                                (CampMgr.Instance.Tutorial_Index == 187050 && cur_quest.Index == 20003) ||
                                (CampMgr.Instance.Tutorial_Index == 187080 && cur_quest.Index == 20004) ||
                                (CampMgr.Instance.Tutorial_Index == 187130 && cur_quest.Index == 20005) ||
                                (CampMgr.Instance.Tutorial_Index == 187160 && cur_quest.Index == 20001) ||
                                (CampMgr.Instance.Tutorial_Index == 187020 && cur_quest.Index == 20002) ||
                                (CampMgr.Instance.Tutorial_Index == 187050 && cur_quest.Index == 20003) ||
                                (CampMgr.Instance.Tutorial_Index == 187080 && cur_quest.Index == 20004) ||
                                (CampMgr.Instance.Tutorial_Index == 187130 && cur_quest.Index == 20005) ||
                                (CampMgr.Instance.Tutorial_Index == 187160 && cur_quest.Index == 20001) ||
                                (CampMgr.Instance.Tutorial_Index == 187141 && cur_quest.Index == 20006) ||
                                (CampMgr.Instance.Tutorial_Index == 187172 && cur_quest.Index == 20007) ||
                                (CampMgr.Instance.Tutorial_Index == 187174 && cur_quest.Index == 20008) ||
                                (CampMgr.Instance.Tutorial_Index == 187175 && cur_quest.Index == 20009) ||
                                (CampMgr.Instance.Tutorial_Index == 187177 && cur_quest.Index == 20010) ||
                                (CampMgr.Instance.Tutorial_Index == 187178 && cur_quest.Index == 20011) ||
                                (CampMgr.Instance.Tutorial_Index == 187191 && cur_quest.Index == 20012) ||
                                (CampMgr.Instance.Tutorial_Index == 187211 && cur_quest.Index == 20013) ||
                                (CampMgr.Instance.Tutorial_Index == 187212 && cur_quest.Index == 20014))
                                {
                                    CampMgr.Instance.PlayTutorialOverlay(contrnol);
                                }
                            }

                            break;

                        case "Rank":
                            // Keys are the quest level cast to byte, matching the byte keys of
                            // ranks; the sprite name is "Rank_" followed by the ClearRankType name
                            // of the stored rank.
                            if (ranks.ContainsKey((byte)cur_quest.QuestLevel))
                            {
                                dfSprite rank = contrnol as dfSprite;
                                rank.IsVisible = true;
                                rank.SpriteName = Util.AppendString("Rank_",
                                    System.Enum.GetName(typeof(ClearRankType), ranks[(byte)cur_quest.QuestLevel]));

                                // A cleared level hides the new-quest particle if one exists.
                                if (particle != null)
                                    particle.SetActive(false);
                            }
                            else
                            {
                                // An uncleared level hides the rank and shows the particle,
                                // creating it under control's transform the first time.
                                contrnol.IsVisible = false;

                                // 새로운 퀘스트 파티클 출력
                                if (particle != null)
                                    particle.SetActive(true);
                                else
                                    particle = Util.PlayParticle("Particle/UI/UI_NewQuest_01", control.CachedTransform);
                            }
                            break;

                        case "FirstClear":
                            // A FirstClearReward of 0 hides the section; otherwise it shows only
                            // while this quest level is uncleared.
                            if (cur_quest.FirstClearReward != 0)
                            {
                                if (ranks.ContainsKey((byte)cur_quest.QuestLevel))
                                    contrnol.IsVisible = false;
                                else
                                {
                                    contrnol.IsVisible = true;
                                    List<SDataPackage> package_data = SystemDataMgr.Instance.PackageMgr.Find(cur_quest.FirstClearReward);
                                    
                                    // use_index advances only over children whose name contains
                                    // "Reward", so package entries map to reward controls in child
                                    // order. With 3 reward controls and 2 packages, the third
                                    // control is left as it was.
                                    int use_index = 0;
                                    int reward_count = contrnol.Controls.Count;
                                    for (int j = 0; j < reward_count; ++j)
                                    {
                                        dfControl reward = contrnol.Controls[j];

                                        // Reward 콘트롤만 처리
                                        if (!reward.name.Contains("Reward") || use_index >= package_data.Count)
                                            continue;

                                        SDataPackage data = package_data[use_index];
                                        // Each package row gives the item and the amount for one
                                        // reward control.
                                        SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(data.ItemIndex, false);

                                        dfPanel panel = reward as dfPanel;
                                        // In this layout the rarity frame is the reward panel's
                                        // background; the collapsed layout uses a "Background"
                                        // child sprite instead.
                                        panel.BackgroundSprite = Util.GetItemRarityFrame(item_data.Rarity);

                                        int panel_count = reward.Controls.Count;
                                        for (int k = 0; k < panel_count; ++k)
                                        {
                                            dfControl rp = reward.Controls[k];
                                            switch (rp.name)
                                            {
                                                case "Icon":
                                                    dfSprite icon = rp as dfSprite;
                                                    icon.SpriteName = item_data.IconName;

                                                    ButtonDataBinding btdb = icon.GetComponent<ButtonDataBinding>();
                                                    btdb.data = item_data;
                                                    // Clicking the reward icon opens the camp item
                                                    // information view for the bound item.
                                                    btdb.click_binding = ViewInfo;
                                                    break;

                                                case "Count":
                                                    dfLabel data_count = rp as dfLabel;
                                                    // The amount follows an 'x' prefix.
                                                    data_count.Text = Util.AppendString('x', data.RewardAmount);
                                                    break;
                                            }
                                        }

                                        ++use_index;
                                    }
                                }
                            }
                            else
                                contrnol.IsVisible = false;
                            break;

                        // 펼치기에서는
                        case "Terms":
                            // Terms is hidden in the expanded layout, and any child not listed
                            // here is shown.
                            contrnol.IsVisible = false;
                            break;

                        default:
                            contrnol.IsVisible = true;
                            break;
                    }
                }
                else
                {
                    switch (contrnol.name)
                    {
                        case "Title":
                            contrnol.IsVisible = true;
                            dfLabel title = contrnol as dfLabel;
                            title.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
                            break;

                        case "FirstClear":
                            if (cur_quest.FirstClearReward != 0)
                            {
                                // 보상 받은 게 있다면 첫 클리어는 보이지 않음
                                if (ranks.ContainsKey((byte)cur_quest.QuestLevel))
                                    contrnol.IsVisible = false;
                                else
                                {
                                    contrnol.IsVisible = true;

                                    // Same package-to-reward mapping as the expanded layout, with
                                    // the rarity frame set on a "Background" child.
                                    List<SDataPackage> package_data = SystemDataMgr.Instance.PackageMgr.Find(cur_quest.FirstClearReward);

                                    // 같은 이름이 나올 경우 중간에 번호가 낄 수 있음. 
                                    // 이걸 대비하여 순차적으로 처리
                                    int use_index = 0;
                                    int reward_count = contrnol.Controls.Count;
                                    for (int j = 0; j < reward_count; ++j)
                                    {
                                        dfControl reward = contrnol.Controls[j];

                                        // Reward 콘트롤만 처리
                                        if (!reward.name.Contains("Reward") || use_index >= package_data.Count)
                                            continue;

                                        SDataPackage data = package_data[use_index];
                                        SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(data.ItemIndex, false);

                                        int child_count = reward.Controls.Count;
                                        for (int k = 0; k < child_count; ++k)
                                        {
                                            dfControl rc = reward.Controls[k];
                                            switch (rc.name)
                                            {
                                                case "Icon":
                                                    dfSprite icon = rc as dfSprite;
                                                    icon.SpriteName = item_data.IconName;

                                                    ButtonDataBinding btdb = icon.GetComponent<ButtonDataBinding>();
                                                    btdb.data = item_data;
                                                    btdb.click_binding = ViewInfo;

                                                    break;

                                                case "Background":
                                                    dfSprite rarity = rc as dfSprite;
                                                    // Rarity frame sprite for the collapsed layout.
                                                    rarity.SpriteName = Util.GetItemRarityFrame(item_data.Rarity);
                                                    break;

                                                case "Count":
                                                    dfLabel count_label = rc as dfLabel;
                                                    count_label.Text = Util.AppendString('x', data.RewardAmount);
                                                    break;
                                            }
                                        }

                                        ++use_index;
                                    }
                                }
                            }
                            else
                                contrnol.IsVisible = false;
                            break;

                        case "Sprite":
                        case "Boss":
                            // Quest and boss art stay visible in both layouts.
                            contrnol.IsVisible = true;
                            break;

                        case "Terms":
                            contrnol.IsVisible = true;
                            break;

                        case "Rank":
                            // The collapsed layout hides the rank along with any new-quest
                            // particle.
                            contrnol.IsVisible = false;

                            if (particle != null)
                                particle.SetActive(false);
                            break;

                        default:
                            // Any child not listed above is hidden in the collapsed layout.
                            contrnol.IsVisible = false;
                            break;
                    }
                }
            }
        }
        #endregion

        /*--------------------------------------------------------------------------*/
        #region << Callback Functions >>
        ///! 퀘스트 생성
        public void CreateQuest()
        {
            // 펼쳐지지 않은 데이터는 클릭 불가
            if (!is_open)
                return;

            // 튜토리얼 과정이 아닐 경우 건물 체크
            if (!CampMgr.Instance.IsTutorial)
            {
                // Outside the tutorial, a full inventory shows a toast and stops the request.
                if (Player.Instance.InvenMgr.IsMax)
                {
                    // 인벤토리가 부족하면 들어갈 수 없음.
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
                    return;
                }
            }


            // The request completes asynchronously, and OnCreateQuest runs with the server
            // response.
            WebController.Instance.CreateQuest(
                cur_quest.Index, (byte)cur_quest.QuestLevel, OnCreateQuest);
        }

        // 생성 씬으로 넘어간다.
        void OnCreateQuest<T>(T data)
        {
            Res_CreateQuest response = data as Res_CreateQuest;
            
            // 데이터를 초기화해준다.
            SaveDataMgr.WriteUserData<int>("?tag=SELECTACT", cur_quest.Act);
            // The selection is saved only after the server responds, under the same keys
            // QuestGuide.Init writes.
            SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTINDEX", cur_quest.Index);
            SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTLEVEL", cur_quest.QuestLevel);
            SaveDataMgr.SaveUserData();

            // 마지막 사용 프리셋 사용할 때 프리셋 설정
            Dictionary<int, int> last_preset = null;
            // If the saved map has an entry for this quest, that slot becomes the inventory
            // manager's preset; otherwise the current preset is kept.
            if (SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTUSEDPRESET", out last_preset))
            {
                if (last_preset.ContainsKey(cur_quest.Index))
                    Player.Instance.InvenMgr.preset = last_preset[cur_quest.Index];
            }
            
            // 전투씬 이동에 필요한 정보 설정
            GameMgr.QuestData = cur_quest;
            // GameMgr's quest and response are both set before GoToGame leaves the camp.
            GameMgr.response = response;

            // 퀘스트에서 전투로 넘어가야할 때
            CampMgr.Instance.GoToGame();
        }

        /*! @brief 가이드 보기 */
        public void OnQuestGuide()
        {
            // The cast expects the current camp section to be an Altar, which then opens the guide
            // for this quest.
            Altar altar = CampMgr.Instance.CurSection as Altar;
            altar.OnQuestGuide(cur_quest);
        }

        /*! @brief 보상 정보보기 */
        public void ViewVideo()
        {
        }

        /*! @brief 아이템 정보 출력 */
        public void ViewInfo<T>(T data)
        {
            // Receives the item bound to a first-clear reward icon.
            CampMgr.Instance.ItemInformation(data);
        }
        #endregion

        /*--------------------------------------------------------------------------*/
        #region << Special Functions >>
        void OnDestroy()
        {
            // Only the reference is dropped; the particle object itself is not destroyed here.
            particle = null;
        }
        #endregion

        /*--------------------------------------------------------------------------*/
        #region << Public Functions >>
        /*! @brief 정지 */
        public void Clear()
        {
            // Hides the particle but keeps it, so SetInfo can show it again without creating
            // another.
            if (particle != null)
                particle.SetActive(false);
        }
        #endregion
    }   
}
