/*
 * Runs a section that lists cracks, shows one crack's details, and starts, joins or summons
 * friends into one. ViewSection disables closing and starts LoadCrackData, which loads the crack
 * table into CrackMgr and then requests the player's crack list. OnGetCrack stores that list and
 * calls Init, which re-enables closing and picks the starting difficulty tab. From the list,
 * ViewCrackInfo fills the detail panel, and EnterCrack routes to OpenCrack, JoinCrack or
 * ViewFriendsList by crack status. Server replies replace the cracks list and call Refresh.
 * CreateCrack sends the chosen friends, and OnCreateCrack saves the preset and difficulty before
 * switching to the game.
 */
using BMNet;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
    public class CrackSection : Section
    {
        /// <summary>
        /// Controls this section shows, hides and fills: crackInfo is the detail view, friends the
        /// summon list, items the drop-item list, and questInfo, battleInfo and subQuests hold
        /// labels found by child name.
        /// </summary>
        public dfPanel       crackInfo;
        public dfButton      crackJoin;
        public dfPanel       friends;
        public dfScrollPanel friends_list;
        public dfLabel       summon_count;
        public dfTextureSprite profile;
        public dfLabel quest_name;
        public dfLabel quest_description;
        public dfPanel questInfo;
        public dfPanel battleInfo;
        public dfScrollPanel items;
        public dfPanel subQuests;
        public dfLabel presetName;

        /// <summary>
        /// Tab host whose StartTab is written by SelectTab, Init and Clear to choose which
        /// difficulty tab opens first.
        /// </summary>
        public TabController controller;

        /// <summary>
        /// Crack list from the server, replaced whole by every response handler (get, open, join,
        /// remove), and searched by Refresh to find the open crack again.
        /// </summary>
        List<CrackData> cracks;
        public List<CrackData> Cracks { get { return cracks; } set { cracks = value; } }

        /// <summary>
        /// SelectTab sets both this and tab_control to the same tab; Clear nulls only this one,
        /// while tab_control is still read for ResetScroll and the saved difficulty.
        /// </summary>
        CrackTabControl tab;
        public CrackTabControl tab_control;

        /// <summary>
        /// Server-side record of the crack being viewed or entered; ViewCrackInfo builds a
        /// RECOMMEND-status one for static cracks that have no server record yet.
        /// </summary>
        CrackData selected_crack;
        /// <summary>
        /// Static table row for the selected crack; its Index is also used as the quest index for
        /// QuestMgr and for the saved preset dictionary.
        /// </summary>
        private SDataCrack selected_data;
        /// <summary>
        /// Preset slot shown in the detail view; -1 is the extra position that NextPreset and
        /// PreviousPreset cycle through between the last slot and slot 0.
        /// </summary>
        private int select_slot = -1;

        /// <summary>
        /// When nonzero, Init looks up this crack to choose the start tab, closing the detail view
        /// closes the whole section, and Clear resets it to 0 instead of clearing CrackMgr.
        /// </summary>
        int initialForCollect;
        public int InitialForCollect { get { return initialForCollect; } set { initialForCollect = value; } }

        /// <summary>
        /// Crack the section should open on; it picks Init's start tab and decides whether closing
        /// the friend list returns to the detail view or to the list.
        /// </summary>
        SDataCrack initialCrack;
        public SDataCrack InitialCrack { get { return initialCrack; } set { initialCrack = value; } }

        /// <summary>
        /// Maps a friend's character_sn to that friend's summon button; SetFriends skips friends
        /// already present, and SelectFriend restyles buttons found here.
        /// </summary>
        Dictionary<long, dfControl> friends_control = new Dictionary<long, dfControl>();

        /// <summary>
        /// character_sn values of friends chosen to summon, sent as-is by CreateCrack; SelectFriend
        /// never lets it grow past max_summon.
        /// </summary>
        List<long> summon_friends = new List<long>();

        /// <summary>
        /// Cap on chosen friends, used both by SelectFriend and by the automatic preselection in
        /// SetFriends.
        /// </summary>
        int max_summon = 2;

        /// <summary>
        /// Re-syncs the view after the cracks list changes. When the detail view is open it expects
        /// selected_data to be set.
        /// </summary>
        public void Refresh()
        {
            // Detail view open: show the same crack again from the new list, or leave the detail
            // view if that crack is gone from it.
            if (crackInfo.IsVisible == true)
            {
                for (int i = 0; i < cracks.Count; ++i)
                {
                    CrackData crack = cracks[i];

                    if (crack.crack_index == selected_data.Index)
                    {
                        RefreshCrackInfo(crack);

                        return;
                    }
                }

                HideCrackInfo();
            }
            else
            {
                // List view: drop every selection and rebuild the tab's list.
                selected_crack = null;
                selected_data = null;

                initialCrack = null;

                tab.Reset();
            }
        }

        /// <summary>
        /// Stores the active tab and makes its ZOrder the tab to open first, cast to a byte.
        /// </summary>
        public void SelectTab(CrackTabControl tab)
        {
            this.tab = tab;
            tab_control = tab;

            controller.StartTab = (byte)tab.ZOrder;
        }

        /// <summary>
        /// Closing stays disabled until Init re-enables it after the crack data has arrived.
        /// </summary>
        public override void ViewSection()
        {
            CampMgr.Instance.EnableClose(false);

            crackInfo.IsVisible = false;
            friends.IsVisible   = false;

            // The panels above stay hidden until the coroutine's request returns and Init shows
            // the list panel.
            StartCoroutine(LoadCrackData());
        }

        /// <summary>
        /// Runs only after OnGetCrack has filled cracks.
        /// </summary>
        protected override void Init()
        {
            CampMgr.Instance.EnableClose(true);

            base.Init();

            if (root.activeSelf == false)
                root.SetActive(true);

            // Outside the tutorial the start tab is chosen in this order: the collect target, then
            // initialCrack, then the saved difficulty. Difficulty is 1-based while tabs are
            // 0-based, so difficulty 3 opens tab 2.
            if (CampMgr.Instance.IsTutorial == false)
            {
                if (initialForCollect != 0)
                {
                    // Needs the crack table loaded by LoadCrackData, since Find runs against
                    // CrackMgr.
                    initialCrack = SystemDataMgr.Instance.CrackMgr.Find(initialForCollect);
                    controller.StartTab = (byte)(initialCrack.Difficulty - 1);
                }
                else if (initialCrack != null)
                    controller.StartTab = (byte)(initialCrack.Difficulty - 1);
                else
                {
                    // Value written by OnCreateCrack from tab_control.difficulty; a stored 0
                    // leaves StartTab as it was.
                    int difficulty = 0;
                    SaveDataMgr.LoadUserData("?tag=LASTCRACKDIFFICULTY", out difficulty);
                    if (difficulty != 0)
                    {
                        byte last_difficulty = (byte)(difficulty - 1);
                        controller.StartTab = last_difficulty;
                    }
                }
            }
            else
                controller.StartTab = 0;

            panel.IsVisible = true;
        }

        /// <summary>
        /// The bundle must finish loading and CrackMgr must be initialized before the crack list is
        /// requested, because the response handlers and Init look cracks up in CrackMgr. The bundle
        /// is unloaded once its data is handed over.
        /// </summary>
        IEnumerator LoadCrackData()
        {
            string data_key = "crack.10birds";
            yield return ResourcesMgr.LoadAssetBundle(data_key);
            SystemData_Crack crack = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Crack") as SystemData_Crack;
            SystemDataMgr.Instance.CrackMgr.Initialize(crack.data);
            ResourcesMgr.UnloadAssetBundle(data_key);

            // 크랙 정보
            WebController.Instance.GetCrack(OnGetCrack);
        }

        /// <summary>
        /// A reply that arrives after another section has become current is dropped, so Init never
        /// runs on a section that is not shown.
        /// </summary>
        void OnGetCrack<T>(T data)
        {
            if (CampMgr.Instance.CurSection == this)
            {
                Res_CrackList response = data as Res_CrackList;

                cracks = response.cracks_data;

                Init();
            }
        }

        void OnAddSlot<T>(T data)
        {
            tab.Reset();
        }

        /// <summary>
        /// Accepts either a CrackData from the server list or an SDataCrack from the static table,
        /// sets the join button for that case, and then fills the boss, drop, sub-quest, reward and
        /// recommendation panels from the matching quest.
        /// </summary>
        public void ViewCrackInfo<T>(T data)
        {
            panel.IsVisible = false;
            crackInfo.IsVisible = true;

            // Returns the list scroll to its start when the detail view replaces the list.
            tab_control.ResetScroll();

            if (data is CrackData)
            {
                selected_crack = (data as CrackData);
                initialCrack = (selected_data = SystemDataMgr.Instance.CrackMgr.Find(selected_crack.crack_index));

                // Recommended cracks can always be opened with the offering. Friend and own cracks
                // are enabled only while play_end_sec is above 0.
                switch (selected_crack.status_type)
                {
                    case CrackStatusType.RECOMMEND:
                        SDataItem offering = SystemDataMgr.Instance.ItemMgr.Find(selected_data.OfferingIndex, false);
                        crackJoin.Text = Util.AppendString(Util.LocalizedNameString("SUMMONRIFTBOSS"), '\n', Util.SpriteMarkup(offering.IconName), selected_data.OfferingAmount);
                        crackJoin.IsEnabled = true;
                        break;
                    case CrackStatusType.FRIEND:
                        crackJoin.Text = Util.AppendString(Util.LocalizedNameString("JOINCRACK"), '\n', Util.SpriteMarkup("Icon_Bone"), selected_data.JoinBone);
                        if (selected_crack.play_end_sec > 0)
                        {
                            crackJoin.IsEnabled = true;
                        }
                        else
                        {
                            crackJoin.IsEnabled = false;
                        }
                        break;
                    case CrackStatusType.MY:
                        crackJoin.Text = Util.LocalizedNameString("SUMMONFRIENDS");
                        if (selected_crack.play_end_sec > 0)
                        {
                            crackJoin.IsEnabled = true;
                        }
                        else
                        {
                            crackJoin.IsEnabled = false;
                        }
                        break;
                }
            }
            else
            {
                // Static crack not yet opened: show the offering cost if at least one offering
                // item is owned, otherwise the gem cost, tinted red when the player's Gem is below
                // SummonGem.
                initialCrack = (selected_data = (data as SDataCrack));

                if (Player.Instance.InvenMgr.GetOwnItemCount(selected_data.OfferingIndex) > 0)
                {
                    SDataItem offering = SystemDataMgr.Instance.ItemMgr.Find(selected_data.OfferingIndex, false);
                    crackJoin.Text = Util.AppendString(Util.LocalizedNameString("SUMMONRIFTBOSS"), '\n', Util.SpriteMarkup(offering.IconName), selected_data.OfferingAmount);
                    crackJoin.Color = Color.white;
                }
                else
                {
                    crackJoin.Text = Util.AppendString(Util.LocalizedNameString("SUMMONRIFTBOSS"), '\n', Util.SpriteMarkup("Icon_Gem"), selected_data.SummonGem);
                    if (selected_data.SummonGem <= Player.Instance.Gem)
                        crackJoin.Color = Color.white;
                    else
                        crackJoin.Color = Color.red;
                }

                crackJoin.IsEnabled = true;

                // Synthetic RECOMMEND record so that a later EnterCrack with selected_crack routes
                // to OpenCrack.
                selected_crack = new CrackData();
                selected_crack.crack_index = initialCrack.Index;
                selected_crack.status_type = CrackStatusType.RECOMMEND;
            }

            // 크랙 info
            SDataQuest quest = SystemDataMgr.Instance.QuestMgr.Find(selected_data.Index);
            SDataMonster boss = SystemDataMgr.Instance.MonsterMgr.Find(quest.Boss);
            // ClearCrackInfo unloads this texture by the same "UI/Monster/" prefix and the
            // texture's name.
            profile.Texture = ResourcesMgr.LoadResource(Util.AppendString("UI/Monster/", boss.Icon)) as Texture2D;
            profile.Tooltip = Util.LocalizedTooltipString(boss.Localize.ToString());

            SDataLocalize locData = SystemDataMgr.Instance.LocalizeMgr.Find(quest.Index.ToString());
            string locName = locData.Name;
            // The quest's localized name is a format string; its slot gets the name for
            // "QUESTLEVEL" followed by the quest level.
            quest_name.Text = string.Format(locName, Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", quest.QuestLevel)));
            quest_description.Text = locData.Contents;

            GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/DropItem") as GameObject;

            int drop_count = quest.DropItems.Length;
            // One prefab per drop item. The loop stops at the first index that ItemMgr cannot
            // find, so later entries are not shown.
            for (int i = 0; i < drop_count; ++i)
            {
                SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(quest.DropItems[i]);
                if (itemData == null)
                    break;

                Color32 color = Util.GetItemGradeColor(itemData.Grade);
                
                dfControl content = items.AddPrefab(prefab);
                content.AllowSignalEvents = false;

                // Clicking a drop item opens its item information through ViewInfo.
                ButtonDataBinding binding = content.GetComponent<ButtonDataBinding>();
                binding.data = itemData;
                binding.click_binding = ViewInfo;

                // Prefab children are matched by name; unknown names are left as they are.
                int control_count = content.Controls.Count;
                for (int j = 0; j < control_count; ++j)
                {
                    dfControl control = content.Controls[j];
                    switch (control.name)
                    {
                        case "Icon":
                            {
                                dfSprite sprite = control as dfSprite;
                                sprite.SpriteName = itemData.IconName;
                            }
                            break;
                        case "IconBack":
                            {
                                dfSprite sprite = control as dfSprite;
                                sprite.SpriteName = Util.GetItemRarityFrame(itemData.Rarity);
                            }
                            break;
                        case "Name":
                            {
                                dfLabel label = control as dfLabel;
                                label.Text = Util.LocalizedNameString(itemData.Localize);
                                label.Color = color;
                            }
                            break;
                        case "Grade":
                            {
                                dfLabel label = control as dfLabel;
                                label.Text = Util.GetItemGradeString(itemData.Grade);
                                label.Color = color;
                            }
                            break;
                        case "Step":
                            {
                                // Step is shown only for equipment and costume items and hidden
                                // for every other category.
                                if (itemData.Category == ItemCategory.EQUIPMENT ||
                                    itemData.Category == ItemCategory.COSTUME)
                                {
                                    control.IsVisible = true;

                                    dfLabel label = control as dfLabel;
                                    label.Text = Util.GetItemGradeStep(itemData.Step);
                                }
                                else
                                    control.IsVisible = false;
                            }
                            break;
                    }
                }
            }

            // Each SubQuest label shows the sub-quest's localized name. Each Reward label formats
            // that sub-quest's contents text with the first matching achievement's RewardAmount,
            // passed through ReviseFloatError with 2, and is emptied when no achievement is found.
            int subquest_count = subQuests.Controls.Count;
            for (int i = 0; i < subquest_count; ++i)
            {
                dfControl control = subQuests.Controls[i];
                switch (control.name)
                {
                    case "SubQuest1":
                        {
                            dfLabel label = control as dfLabel;
                            label.Text = Util.LocalizedNameString(quest.SubQuest1.ToString());
                        }
                        break;
                    case "SubQuest2":
                        {
                            dfLabel label = control as dfLabel;
                            label.Text = Util.LocalizedNameString(quest.SubQuest2.ToString());
                        }
                        break;
                    case "SubQuest3":
                        {
                            dfLabel label = control as dfLabel;
                            label.Text = Util.LocalizedNameString(quest.SubQuest3.ToString());
                        }
                        break;
                    case "Reward1":
                        {
                            dfLabel label = control as dfLabel;
                            List<SDataAchievement> find_achievement = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest1);
                            if (find_achievement != null &&
                                find_achievement.Count > 0)
                                label.Text = string.Format(Util.LocalizedContentsString(quest.SubQuest1.ToString()), Util.ReviseFloatError(find_achievement[0].RewardAmount, 2));
                            else
                                label.Text = string.Empty;
                        }
                        break;
                    case "Reward2":
                        {
                            dfLabel label = control as dfLabel;
                            List<SDataAchievement> find_achievement = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest2);
                            if (find_achievement != null &&
                                find_achievement.Count > 0)
                                label.Text = string.Format(Util.LocalizedContentsString(quest.SubQuest2.ToString()), Util.ReviseFloatError(find_achievement[0].RewardAmount, 2));
                            else
                                label.Text = string.Empty;
                        }
                        break;
                    case "Reward3":
                        {
                            dfLabel label = control as dfLabel;
                            List<SDataAchievement> find_achievement = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest3);
                            if (find_achievement != null &&
                                find_achievement.Count > 0)
                                label.Text = string.Format(Util.LocalizedContentsString(quest.SubQuest3.ToString()), Util.ReviseFloatError(find_achievement[0].RewardAmount, 2));
                            else
                                label.Text = string.Empty;
                        }
                        break;
                }
            }

            // Level-based bonus ratio applied to EXP and Gold below.
            float rate = Util.GetPlayerLevelRevise(quest.RecommendLevel);

            int quest_count = questInfo.Controls.Count;
            for (int i = 0; i < quest_count; ++i)
            {
                dfControl control = questInfo.Controls[i];
                switch (control.name)
                {
                    case "Exp":
                        {
                            dfLabel label = control as dfLabel;
                            // Scaled and floored only when rate is nonzero: EXP 100 with rate 0.25
                            // becomes 100 + 25 = 125.
                            float value = quest.EXP;
                            if (rate != 0)
                            {
                                value += value * rate;
                                value = Mathf.Floor(value);
                            }
                            label.Text = Util.ConvertNumberForm(value);
                        }
                        break;
                    case "Gold":
                        {
                            dfLabel label = control as dfLabel;
                            // Same scaling, but guarded by a nonzero amount instead of rate: Gold
                            // 250 with rate 0.1 gives 275 after flooring.
                            float value = quest.Gold;
                            if (value != 0)
                            {
                                value += value * rate;
                                value = Mathf.Floor(value);
                            }
                            label.Text = Util.ConvertNumberForm(value);
                        }
                        break;
                    case "LimitTime":
                        {
                            dfLabel label = control as dfLabel;
                            label.Text = Util.ConvertDetailTimeString(quest.LimitTime);

                        }
                        break;
                    case "RecommendLv":
                        {
                            dfLabel label = control as dfLabel;
                            int recommend_level = quest.RecommendLevel;

                            // White when the player meets the recommended level, otherwise the
                            // fixed Color32 set below.
                            if (Player.Instance.Level >= recommend_level)
                                label.Color = Color.white;
                            else
                                label.Color = new Color32(178, 52, 47, 255);

                            label.Text = string.Format(Util.LocalizedContentsString("RECOMMENDLEVEL"), recommend_level);
                        }
                        break;
                    case "GuildFame":
                        {
                            dfLabel label = control as dfLabel;
                            label.Text = Util.ConvertNumberForm(quest.EarnGuildFame);
                        }
                        break;
                }
            }

            int battle_count = battleInfo.Controls.Count;
            for (int i = 0; i < battle_count; ++i)
            {
                dfControl control = battleInfo.Controls[i];

                switch (control.name)
                {
                    case "RecommendAttack":
                        {
                            dfLabel label = control as dfLabel;
                            // The first entry is always read, so RecommendAttack needs at least
                            // one. The second is added after ", " only when the array has exactly
                            // two entries, and otherwise the second format argument is empty.
                            string text1 = Util.LocalizedNameString(quest.RecommendAttack[0]);
                            string text2 = quest.RecommendAttack.Length == 2 ? Util.AppendString(", ", Util.LocalizedNameString(quest.RecommendAttack[1])) : string.Empty;
                            label.Text = string.Format(Util.LocalizedContentsString("RECOMMENDATTACK"), text1, text2);
                        }
                        break;
                    case "RecommendDefense":
                        {
                            dfLabel label = control as dfLabel;
                            // Same rule as the attack label: one entry is required, and a second
                            // is appended only at length two.
                            string text1 = Util.LocalizedNameString(quest.RecommendDefense[0]);
                            string text2 = quest.RecommendDefense.Length == 2 ? Util.AppendString(", ", Util.LocalizedNameString(quest.RecommendDefense[1])) : string.Empty;
                            label.Text = string.Format(Util.LocalizedContentsString("RECOMMENDDEFENSE"), text1, text2);
                        }
                        break;
                    case "RecommendLv":
                        {
                            dfLabel label = control as dfLabel;
                            int recommend_level = quest.RecommendLevel;

                            if (Player.Instance.Level >= recommend_level)
                                label.Color = Color.white;
                            else
                                label.Color = new Color32(178, 52, 47, 255);

                            label.Text = string.Format(Util.LocalizedContentsString("RECOMMENDLEVEL"), recommend_level);
                        }
                        break;
                }
            }

            prefab = null;

            // The close button now leaves the detail view instead of the section.
            CampMgr.Instance.SetCloseAction(HideCrackInfo);

            Dictionary<int, int> last_presets;
            // Restores the preset last used for this quest. On a miss TryGetValue writes 0, which
            // would pick slot 0, so it is set back to -1. If nothing is saved, select_slot keeps
            // its current value.
            if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out last_presets))
            {
                if (last_presets.TryGetValue(quest.Index, out select_slot) == false)
                {
                    select_slot = -1;
                }
            }
            SetPreset();

            // Runs last so that an uncleared prerequisite quest disables the join button whatever
            // the status branch set above.
            if (Util.IsClearedQuest(quest.PrevIndex, quest.PrevLevel) == false)
                crackJoin.IsEnabled = false;
        }

        /// <summary>
        /// Re-applies only the join button state and close action for the crack's current status;
        /// the quest panels filled by ViewCrackInfo are left as they are.
        /// </summary>
        public void RefreshCrackInfo(CrackData crack)
        {
            selected_crack = crack;
            initialCrack = (selected_data = SystemDataMgr.Instance.CrackMgr.Find(selected_crack.crack_index));

            switch (selected_crack.status_type)
            {
                case CrackStatusType.RECOMMEND:
                    SDataItem offering = SystemDataMgr.Instance.ItemMgr.Find(selected_data.OfferingIndex, false);
                    crackJoin.Text = Util.AppendString(Util.LocalizedNameString("SUMMONRIFTBOSS"), '\n', Util.SpriteMarkup(offering.IconName), selected_data.OfferingAmount);
                    crackJoin.IsEnabled = true;
                    break;
                case CrackStatusType.FRIEND:
                    crackJoin.Text = Util.AppendString(Util.LocalizedNameString("JOINCRACK"), '\n', Util.SpriteMarkup("Icon_Bone"), selected_data.JoinBone);
                    if (selected_crack.play_end_sec > 0)
                    {
                        crackJoin.IsEnabled = true;
                    }
                    else
                    {
                        crackJoin.IsEnabled = false;
                    }
                    break;
                case CrackStatusType.MY:
                    crackJoin.Text = Util.LocalizedNameString("SUMMONFRIENDS");
                    if (selected_crack.play_end_sec > 0)
                    {
                        crackJoin.IsEnabled = true;
                    }
                    else
                    {
                        crackJoin.IsEnabled = false;
                    }
                    break;
            }

            CampMgr.Instance.SetCloseAction(HideCrackInfo);
        }

        /// <summary>
        /// Resets the preset to -1 on both the inventory and select_slot, drops the selection, and
        /// returns to the list.
        /// </summary>
        void HideCrackInfo()
        {
            Player.Instance.InvenMgr.preset = select_slot = -1;
            initialCrack = null;
            selected_data = null;
            selected_crack = null;

            crackInfo.IsVisible = false;
            panel.IsVisible = true;

            ClearCrackInfo();

            // In collect mode the detail view was the goal, so leaving it closes the whole
            // section.
            if (initialForCollect != 0)
                CampMgr.Instance.CloseSection();
        }

        void ClearCrackInfo()
        {
            // Removes the drop-item controls and unloads the boss texture loaded in ViewCrackInfo.
            Util.AllRemoveChildControl(items);
            ResourcesMgr.UnLoadResource(Util.AppendString("UI/Monster/", profile.Texture.name));
        }

        /// <summary>
        /// Adds one row per friend that is not already listed in friends_control and wires each
        /// row's summon and info buttons.
        /// </summary>
        void SetFriends()
        {
            GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/SummonFriendsList") as GameObject;

            DateTime current_date = DateTime.Now;

            List<FriendsData> list = new List<FriendsData>(Player.Instance.Friends);
            // Friends that can summon now (summon_date not after now) sort before friends still
            // waiting. Within each group the comparer returns 0, and List.Sort is not stable, so
            // order within a group can change.
            list.Sort((x, y) =>
            {
                if (x.summon_date > current_date
                    && y.summon_date <= current_date)
                    return 1;
                else if(y.summon_date > current_date
                    && x.summon_date <= current_date)
                    return -1;

                return 0;
            }
                );

            int friends_count = list.Count;
            for (int i = 0; i < friends_count; ++i)
            {
                FriendsData friend = list[i];

                if (friends_control.ContainsKey(friend.character_sn))
                    continue;

                // A friend can be summoned once their summon_date has passed.
                bool can_summon = friend.summon_date <= current_date ? true : false;

                dfControl content = friends_list.AddPrefab(prefab);
                content.AllowSignalEvents = false;

                int control_count = content.Controls.Count;
                for (int j = 0; j < control_count; ++j)
                {
                    dfControl control = content.Controls[j];

                    switch (control.name)
                    {
                        case "Name":
                            {
                                dfLabel label = control as dfLabel;
                                // Friends in a guild get the guild emblem sprite and bracketed
                                // guild name before their name.
                                label.Text = string.IsNullOrEmpty(friend.guild_name) == false ? 
                                    Util.AppendString(Util.SpriteMarkup(Util.GetGuildEmblem(friend.guild_emblem)), "[color #658CFF][", friend.guild_name, "][/color] ", "[color #E5BD80]", friend.character_name, "[/color]")
                                    : Util.AppendString("[color #E5BD80]", friend.character_name, "[/color]");
                            }
                            break;
                        case "Level":
                            {
                                dfLabel label = control as dfLabel;
                                // Friend level is derived from total experience through the player
                                // level table.
                                label.Text = string.Format(Util.LocalizedContentsString("LEVEL"), SystemDataMgr.Instance.PlayerMgr.FindByExp(friend.character_exp).Level);
                            }
                            break;
                        case "Time":
                            {
                                dfLabel label = control as dfLabel;
                                if (can_summon)
                                    label.Text = Util.LocalizedNameString("POSSIBLESUMMON");
                                else
                                    label.Text = string.Format(Util.LocalizedContentsString("TIMESAFTERPOSSIBLESUMMON"), Util.ConvertTimesAfterString(friend.summon_date - current_date));
                            }
                            break;
                        case "Online":
                            {
                                dfSprite sprite = control as dfSprite;
                                sprite.SpriteName = !friend.isLogin ? "Icon_Offline" : "Icon_Online";
                            }
                            break;
                        case "Summon":
                            {
                                // Registered before the binding is clicked, because SelectFriend
                                // looks the button up in friends_control.
                                friends_control.Add(friend.character_sn, control);

                                dfButton button = control as dfButton;
                                button.Text = can_summon == true ? Util.LocalizedNameString("SUMMONFRIENDS") : Util.LocalizedNameString("CANNOTSUMMON");
                                button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Green";
                                button.IsInteractive = can_summon;
                                button.IsEnabled = can_summon;

                                ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
                                binding.data = friend;
                                binding.click_binding = SelectFriend;

                                // The binding's Click, wired just above to SelectFriend,
                                // preselects available friends until max_summon are chosen, so
                                // with the sorting above the first available friends are picked.
                                if (can_summon == true && summon_friends.Count < max_summon)
                                    binding.Click();
                            }
                            break;
                        case "Info":
                            {
                                ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
                                binding.data = friend;
                                binding.click_binding = ViewFriend;
                            }
                            break;
                    }
                }
            }

            prefab = null;
        }

        #region Preset
        /// <summary>
        /// Cycles forward through -1, 0 … PresetCount-1 and back to -1: with PresetCount 3, slot 2
        /// goes to -1.
        /// </summary>
        public void NextPreset()
        {
            if (select_slot < Player.Instance.InvenMgr.PresetCount - 1) ++select_slot;
            else select_slot = -1;

            SetPreset();
        }

        /// <summary>
        /// Cycles backward: -1 goes to PresetCount-1, and 0 goes to -1.
        /// </summary>
        public void PreviousPreset()
        {
            if (select_slot == -1) select_slot = Player.Instance.InvenMgr.PresetCount - 1;
            else select_slot -= 1;

            SetPreset();
        }

        /// <summary>
        /// Writes the slot to the inventory before reading ItemPreset, which is then shown by name,
        /// or as the default preset when it is null.
        /// </summary>
        public void SetPreset()
        {
            Player.Instance.InvenMgr.preset = select_slot;

            var itemSet = Player.Instance.InvenMgr.ItemPreset;
            if (itemSet == null)
                presetName.Text = Util.LocalizedNameString("DEFAULTPRESET");
            else
                presetName.Text = itemSet.GetName();
        }
        #endregion

        public void QuickEnter<T>(T data)
        {
            EnterCrack(data);
        }

        /// <summary>
        /// Enters the crack shown in the detail view, including the synthetic record built for
        /// static cracks.
        /// </summary>
        public void EnterCrack()
        {
            tab_control.ResetScroll();

            EnterCrack(selected_crack);
        }

        /// <summary>
        /// A CrackData goes by its status: recommended is opened, a friend's is joined, and the
        /// player's own opens the friend summon list. Any other type is cast to SDataCrack and
        /// opened.
        /// </summary>
        public void EnterCrack<T>(T data)
        {
            if (data is CrackData)
            {
                selected_crack = (data as CrackData);
                selected_data = SystemDataMgr.Instance.CrackMgr.Find(selected_crack.crack_index);

                switch (selected_crack.status_type)
                {
                    case CrackStatusType.RECOMMEND:
                        {
                            OpenCrack();
                        }
                        break;
                    case CrackStatusType.FRIEND:
                        {
                            JoinCrack();
                        }
                        break;
                    case CrackStatusType.MY:
                        {
                            ViewFriendsList();
                        }
                        break;
                }
            }
            else
            {
                selected_data = (data as SDataCrack);

                OpenCrack();
            }
        }

        /// <summary>
        /// Does nothing when the crack's required quest is not cleared. With enough offering items
        /// it requests the open with the gem flag false; otherwise it asks first, with a two-button
        /// popup showing the gem cost.
        /// </summary>
        void OpenCrack()
        {
            // 완료 퀘스트 체크
            if (Util.IsClearedQuest(selected_data.QuestIndex, selected_data.QuestLevel) == false)
                return;

            if (selected_data.OfferingAmount <= Player.Instance.InvenMgr.GetOwnItemCount(selected_data.OfferingIndex))
            {
                WebController.Instance.OpenCrack(selected_data.Index, false, OnOpenCrack);
            }
            else
            {
                // Both popup texts are localized formats given the boss's localized name.
                SDataQuest quest = SystemDataMgr.Instance.QuestMgr.Find(selected_data.Index);
                SDataLocalize locData = SystemDataMgr.Instance.LocalizeMgr.Find("RIFTBOSSSUMMONBYGEM");
                string boss = Util.LocalizedNameString(quest.Boss.ToString());
                string nameByGem = string.Format(locData.Name, boss);
                string contentsByGem = string.Format(locData.Contents, boss);

                string costString = Util.AppendString(nameByGem, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(selected_data.SummonGem));
                string[] messages = new string[] { nameByGem, contentsByGem, costString };

                Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmOpen);
                popup.SetData(messages);
            }
        }

        /// <summary>
        /// On OK the open is requested with the gem flag true only if the player has enough Gem,
        /// otherwise a shortage toast is shown. On cancel initialCrack is cleared.
        /// </summary>
        void OnConfirmOpen(bool is_ok)
        {
            if (is_ok)
            {
                if (selected_data.SummonGem <= Player.Instance.Gem)
                    WebController.Instance.OpenCrack(selected_data.Index, true, OnOpenCrack);
                else
                {
                    string message = Util.LocalizedContentsString("SHORTAGEGEM");
                    CampMgr.Instance.AddToast(message);
                }
                    
            }
            else
                initialCrack = null;
        }

        /// <summary>
        /// In the tutorial, opening a crack advances the tutorial overlay before the list refresh.
        /// </summary>
        void OnOpenCrack<T>(T data)
        {
            if (CampMgr.Instance.IsTutorial == true)
                CampMgr.Instance.NextTutorialOverlay();

            Res_CrackOpen response = data as Res_CrackOpen;
            cracks = response.cracks_data;

            Refresh();
        }

        /// <summary>
        /// Checked in order, each returning early: prerequisite quest cleared, at least one free
        /// member slot, and enough Bone for JoinBone.
        /// </summary>
        void JoinCrack()
        {
            // 완료 퀘스트 체크
            if (Util.IsClearedQuest(selected_data.QuestIndex, selected_data.QuestLevel) == false)
                return;

            if (selected_crack.add_member_count <= 0)
            {
                string message = Util.LocalizedContentsString("THISCRACKISFULL");
                CampMgr.Instance.AddToast(message);
                return;
            }
            else if (selected_data.JoinBone > Player.Instance.Bone)
            {
                string message = Util.LocalizedContentsString("SHORTAGEBONE");
                CampMgr.Instance.AddToast(message);
                return;
            }

            WebController.Instance.JoinCrack(selected_crack.crack_index, OnJoinCrack);
        }

        void OnJoinCrack<T>(T data)
        {
            Res_CrackJoin response = data as Res_CrackJoin;

            cracks = response.cracks_data;

            Refresh();
        }

        /// <summary>
        /// Only a friend's crack can be removed; the player's own and recommended cracks are
        /// ignored.
        /// </summary>
        public void RemoveCrack<T>(T data)
        {
            CrackData crack = data as CrackData;
            if (crack.status_type != CrackStatusType.FRIEND)
                return;

            WebController.Instance.RemoveCrack(crack.crack_index, OnRemoveCrack);
        }

        void OnRemoveCrack<T>(T data)
        {
            Res_CrackShareDel response = data as Res_CrackShareDel;

            // selected_data is kept, so Refresh can still look for the crack and leave the detail
            // view if it is gone from the new list.
            selected_crack = null;

            cracks = response.cracks_data;

            Refresh();
        }

        /// <summary>
        /// Outside the tutorial a full inventory blocks entering. Otherwise the request carries the
        /// crack index, 1 and the chosen friends.
        /// </summary>
        public void CreateCrack()
        {
            if(!CampMgr.Instance.IsTutorial && Player.Instance.InvenMgr.IsMax)
            {
                var message = Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT");
                CampMgr.Instance.AddToast(message);
                return;
            }

            WebController.Instance.CreateCrack(selected_data.Index, 1, summon_friends, OnCreateCrack);
        }

        void OnCreateCrack<T>(T data)
        {
            Res_CreateCrack response = data as Res_CreateCrack;

            // The response's crack index is used as a quest index, so the preset and game state
            // are keyed by quest.
            SDataQuest quest = SystemDataMgr.Instance.QuestMgr.Find(response.crack_index);

            Dictionary<int, int> last_presets;
            // Preset -1 deletes this quest's saved entry so the default comes back next time; any
            // other preset is stored or overwritten for the quest. A missing dictionary starts
            // empty, and the dictionary is written back either way.
            if (Player.Instance.InvenMgr.preset == -1)
            {
                if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out last_presets))
                {
                    if (last_presets.ContainsKey(quest.Index))
                    {
                        last_presets.Remove(quest.Index);
                    }
                }
                else
                {
                    last_presets = new Dictionary<int, int>();
                }
            }
            else
            {
                if(SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out last_presets))
                {
                    if (last_presets.ContainsKey(quest.Index))
                    {
                        last_presets[quest.Index] = Player.Instance.InvenMgr.preset;
                    }
                    else
                    {
                        last_presets.Add(quest.Index, Player.Instance.InvenMgr.preset);
                    }
                }
                else
                {
                    last_presets = new Dictionary<int, int>();
                    last_presets.Add(quest.Index, Player.Instance.InvenMgr.preset);
                }
            }
            SaveDataMgr.WriteUserData("?tag=LASTUSEDPRESET", last_presets);
            // Saves the current tab's difficulty, which Init reads to choose the start tab on the
            // next visit.
            SaveDataMgr.WriteUserData("?tag=LASTCRACKDIFFICULTY", tab_control.difficulty);
            SaveDataMgr.SaveUserData();

            // The game side reads the response and quest from these static fields after GoToGame.
            GameMgr.response = response;
            GameMgr.QuestData = quest;
            CampMgr.Instance.GoToGame();
        }

        /// <summary>
        /// Uses the cached friend list when present, otherwise fetches it first and continues in
        /// OnViewFriendsList.
        /// </summary>
        public void ViewFriendsList()
        {
            // 완료 퀘스트 체크
            if (Util.IsClearedQuest(selected_data.QuestIndex, selected_data.QuestLevel) == false)
                return;

            if (Player.Instance.Friends != null)
            {
                SetFriendsList();
            }
            else
            {
                WebController.Instance.GetMyFriends(OnViewFriendsList);
            }
        }

        void SetFriendsList()
        {
            // When the list is entered directly, without the detail view, no preset was loaded
            // yet, so the saved one for this crack is written straight to the inventory, and set
            // back to -1 on a miss because TryGetValue writes 0.
            if (crackInfo.IsVisible == false)
            {
                Dictionary<int, int> last_presets;
                if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out last_presets))
                {
                    if (last_presets.TryGetValue(selected_data.Index, out Player.Instance.InvenMgr.preset) == false)
                    {
                        Player.Instance.InvenMgr.preset = -1;
                    }
                }
            }

            panel.IsVisible = false;
            crackInfo.IsVisible = false;
            friends.IsVisible = true;

            SetFriends();

            // The close button now leaves the friend list through HideFriendsList.
            CampMgr.Instance.SetCloseAction(HideFriendsList);
        }

        void OnViewFriendsList<T>(T data)
        {
            SetFriendsList();
        }

        /// <summary>
        /// Returns to the detail view when a crack was being viewed, otherwise to the list, and
        /// discards every friend row and selection so the next SetFriends rebuilds from scratch.
        /// </summary>
        void HideFriendsList()
        {
            if (initialCrack != null)
            {
                panel.IsVisible = false;
                crackInfo.IsVisible = true;

                CampMgr.Instance.SetCloseAction(HideCrackInfo);
            }
            else
            {
                panel.IsVisible = true;
                crackInfo.IsVisible = false;
            }

            friends.IsVisible = false;

            friends_control.Clear();
            summon_friends.Clear();

            Util.AllRemoveChildControl(friends_list);
        }

        /// <summary>
        /// Toggles a friend's selection. Adding is ignored once max_summon are chosen; the label is
        /// refreshed in both cases, showing for example 1 of 2.
        /// </summary>
        void SelectFriend<T>(T data)
        {
            FriendsData friend = data as FriendsData;

            if (summon_friends.Contains(friend.character_sn) == false)
            {
                if (summon_friends.Count < max_summon)
                {
                    summon_friends.Add(friend.character_sn);

                    dfButton button = friends_control[friend.character_sn] as dfButton;
                    button.Text = Util.LocalizedNameString("SUMMONCANCEL");
                    button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Red";
                }
            }
            else
            {
                summon_friends.Remove(friend.character_sn);

                dfButton button = friends_control[friend.character_sn] as dfButton;
                button.Text = Util.LocalizedNameString("SUMMONFRIENDS");
                button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Green";
            }

            summon_count.Text = string.Format(Util.LocalizedContentsString("SUMMONFRIENDS"), summon_friends.Count, max_summon);
        }

        /// <summary>
        /// Shows a two-button confirmation whose gem cost is the BuyPrice of item 96007 from the
        /// item table.
        /// </summary>
        public void ResetSummon()
        {
            SDataItem costItem = SystemDataMgr.Instance.ItemMgr.Find(96007, false/*소환제한초기화권*/);

            SDataLocalize locData = SystemDataMgr.Instance.LocalizeMgr.Find("INITIALIZESUMMONPOPUP");
            string costString = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(costItem.BuyPrice));
            string[] messages = new string[] { locData.Name, locData.Contents, costString };

            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmResetSummon);
            popup.SetData(messages);
        }

        void OnConfirmResetSummon(bool is_ok)
        {
            if (is_ok)
            {
                WebController.Instance.ResetSummonLimit(OnResetSummon);
            }
        }

        /// <summary>
        /// Clears the old rows and selections, then rebuilds the list from Player.Instance.Friends.
        /// </summary>
        void OnResetSummon<T>(T data)
        {
            friends_control.Clear();
            summon_friends.Clear();

            Util.AllRemoveChildControl(friends_list);

            SetFriends();
        }

        /// <summary>
        /// Fetches the friend's character data and shows it in the user information view.
        /// </summary>
        void ViewFriend<T>(T data)
        {
            FriendsData friend = data as FriendsData;

            WebController.Instance.GetFriendsInfo(friend.character_sn, OnViewFriend);
        }

        void OnViewFriend<T>(T data)
        {
            Res_GetOtherCharacterData response = data as Res_GetOtherCharacterData;

            UserInformation.Instance.Init(response.character_data, null);
        }

        /// <summary>
        /// Click target for drop-item rows; passes the item data to the camp's item information
        /// view.
        /// </summary>
        public void ViewInfo<T>(T data)
        {
            CampMgr.Instance.ItemInformation(data);
        }

        /// <summary>
        /// Resets preset, tab, selections and both dynamic lists when the section closes.
        /// </summary>
        protected override void Clear()
        {
            Player.Instance.InvenMgr.preset = -1;
            tab = null;

            controller.StartTab = 0;

            friends.IsVisible = false;

            friends_control.Clear();
            summon_friends.Clear();

            Util.AllRemoveChildControl(friends_list);

            // A collect-mode visit only resets the flag and keeps CrackMgr's data; a normal visit
            // clears CrackMgr, which LoadCrackData refills on the next view.
            if (initialForCollect != 0)
                initialForCollect = 0;
            else
                SystemDataMgr.Instance.CrackMgr.Clear();

            selected_crack = null;
            selected_data = null;

            crackInfo.IsVisible = false;

            Util.AllRemoveChildControl(items);

            base.Clear();
        }
    }
}
