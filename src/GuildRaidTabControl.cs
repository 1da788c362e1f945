/*
 * Drives the guild raid tab. On selection it fetches the guild's raid state from the server and
 * shows one of three pages: a summon page when no raid exists, a progress page during a challenge,
 * or a result page once the raid is complete or defeated. A helper picker and a contribution
 * ranking can open over these pages. The fetched Res_GuildRaidInfo is cached in packet and edited
 * in place after a summon, by the countdowns and by the reward flag, while raid holds the data row
 * of the boss on screen. Each Clear* method reads raid.BossImage, so it must run before raid is
 * replaced, and setters stop any running countdown before starting another.
 */
using BMNet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ire
{
    /// <summary>
    /// Overrides Select and Unselect of GuildTabControl: Select starts each visit and doubles as a
    /// full refresh, and Unselect tears the visit down.
    /// </summary>
    public class GuildRaidTabControl : GuildTabControl
    {
        /// <summary>
        /// Top-level panels; the page setters turn one on and the rest off, while the picker and
        /// ranking handlers swap only the panels they cover.
        /// </summary>
        public dfPanel      summon;
        public dfPanel      progress;
        public dfPanel      result;
        public dfPanel      member;
        public dfPanel      contribution;
        [Header("SUMMON")]
        public dfTextureSprite  summonProfile;
        public dfLabel          summonName;
        public dfLabel          summonStory;
        public dfScrollPanel    summonReward;
        public dfButton         summonButton;
        public dfLabel          summonDescription;
        public dfLabel          summonTimer;
        [Header("PROGRESS")]
        public dfTextureSprite  progressProfile;
        public dfLabel          progressName;
        public dfLabel          progressHPLabel;
        public dfProgressBar    progressHPGauge;
        /// <summary>
        /// Buttons for difficulties 1 to 3; the chosen one gets its focus colour as normal
        /// background and the other two their disabled colour.
        /// </summary>
        public dfButton[]       progressDifficultyButton;
        public dfScrollPanel    progressReward;
        public dfLabel          progressLimitTime;
        public dfLabel          progressContribution;
        public dfButton         progressButton;
        public dfLabel          progressTryCount;
        public dfLabel          progressTimer;
        [Header("RESULT")]
        public dfTextureSprite  resultProfile;
        public dfLabel          resultName;
        public dfLabel          resultTitle;
        public dfLabel          resultRank;
        public dfLabel          resultContribution;
        public dfLabel          resultReward;
        public dfLabel          resultTimer;
        public dfButton         resultButton;
        public RewardConfirm    resultRewardConfirm;
        [Header("MEMBER")]
        public dfScrollPanel    memberList;
        public dfLabel          memberSummomCount;
        public dfButton         memberButton;
        public dfLabel          memberTryCount;
        [Header("CONTRIBUTION")]
        public dfControl[]      contributionGroup;
        public dfScrollPanel    contributionList;

        /// <summary>
        /// Last raid-state response. Later steps rewrite its fields in place instead of refetching,
        /// and Unselect and OnCloseRankList branch on its raid_type.
        /// </summary>
        private Res_GuildRaidInfo   packet;
        /// <summary>
        /// Summon button of each listed member keyed by character_sn, so SelectMember can restyle
        /// it. Dictionary.Add throws on a repeated key, so ClearMemberList must empty this before
        /// the list is rebuilt.
        /// </summary>
        private Dictionary<Int64, dfControl> member_control = new Dictionary<Int64, dfControl>();
        /// <summary>
        /// character_sn values chosen as helpers, at most max_summon of them; CreateGuildRaid sends
        /// this list as it stands.
        /// </summary>
        private List<Int64>         summon_member = new List<Int64>();
        /// <summary>
        /// Zero-based position in GuildRaidMgr.dataList.Values of the boss on the summon page;
        /// NextGuildRaid and PrevGuildRaid wrap it at both ends.
        /// </summary>
        private int                 curRaid;
        /// <summary>
        /// One-based difficulty; lookups into a boss entry subtract one, so 1 reads element 0.
        /// </summary>
        private int                 curDifficulty = 1;
        /// <summary>
        /// Cap on chosen helpers, also the second number in memberSummomCount's text.
        /// </summary>
        private int                 max_summon = 2;
        /// <summary>
        /// Data row of the displayed boss; null after any Clear* call.
        /// </summary>
        private SDataGuildRaid      raid;
        /// <summary>
        /// Handle of the one running countdown coroutine; each setter stops it before starting
        /// another so two countdowns never write the labels at once, and each coroutine nulls it
        /// when it finishes.
        /// </summary>
        private IEnumerator         timer;

        /// <summary>
        /// Entry point when the tab is chosen, also reused as a refresh by OnCloseRaidBoss and at
        /// the end of CheckProgressTimer. Closing the camp UI stays blocked until OnGetGuildRaid
        /// has rendered a page. Difficulty resets to 1, which is why the running-raid branch
        /// highlights the first difficulty button.
        /// </summary>
        public override void Select()
        {
            CampMgr.Instance.EnableClose(false);

            curRaid = 0;
            curDifficulty = 1;
            summon.IsVisible = false;
            progress.IsVisible = false;
            result.IsVisible = false;
            member.IsVisible = false;
            contribution.IsVisible = false;
            WebController.Instance.GetGuildRaid(OnGetGuildRaid);
        }

        /// <summary>
        /// Caches the response and routes by raid_type to the summon, progress or result page; a
        /// raid_type not listed leaves every panel hidden, but closing is re-enabled either way.
        /// </summary>
        public void OnGetGuildRaid<T>(T data)
        {
            packet = data as Res_GuildRaidInfo;

            switch ((GuildRaidType)packet.raid_type)
            {
                case GuildRaidType.NO_RAID:
                    SetSummonData();
                    break;
                case GuildRaidType.CHALLENGE:
                    // Highlights difficulty 1 to match curDifficulty, which Select just set to 1.
                    progressDifficultyButton[0].NormalBackgroundColor = progressDifficultyButton[0].FocusBackgroundColor;
                    progressDifficultyButton[1].NormalBackgroundColor = progressDifficultyButton[1].DisabledColor;
                    progressDifficultyButton[2].NormalBackgroundColor = progressDifficultyButton[2].DisabledColor;
                    SetProgressData();
                    break;
                case GuildRaidType.COMPLETE:
                case GuildRaidType.DEFEAT:
                    SetResultData();
                    break;
            }

            CampMgr.Instance.EnableClose(true);
        }

        /// <summary>
        /// Steps to the next boss and wraps from last to first; with 3 bosses, curRaid 2 becomes 3,
        /// equals Count and resets to 0. ClearSummonData runs while raid still names the old boss,
        /// so its image is unloaded before the new one loads.
        /// </summary>
        public void NextGuildRaid()
        {
            curRaid++;
            if (curRaid == SystemDataMgr.Instance.GuildRaidMgr.dataList.Count)
                curRaid = 0;

            ClearSummonData();
            SetSummonData();
        }

        /// <summary>
        /// Mirror of NextGuildRaid: from 0 it wraps to Count - 1 (2 with 3 bosses), otherwise it
        /// steps back one.
        /// </summary>
        public void PrevGuildRaid()
        {
            if (curRaid == 0)
                curRaid = SystemDataMgr.Instance.GuildRaidMgr.dataList.Count - 1;
            else
                --curRaid;

            ClearSummonData();
            SetSummonData();
        }

        /// <summary>
        /// Renders the summon page for boss curRaid at curDifficulty: art and texts, a spawn
        /// cooldown if one runs, the equipment reward rows, and the price button gated by rank and
        /// guild coins.
        /// </summary>
        private void SetSummonData()
        {
            summon.IsVisible = true;
            progress.IsVisible = false;
            result.IsVisible = false;
            member.IsVisible = false;
            contribution.IsVisible = false;
            // Each dataList value is indexed by difficulty minus one; curRaid picks the value by
            // its position in Values.
            raid = SystemDataMgr.Instance.GuildRaidMgr.dataList.Values.ToList()[curRaid][curDifficulty - 1];
            summonProfile.Texture = ResourcesMgr.LoadResource("UI/Monster/" + raid.BossImage) as Texture;
            summonName.Text = Util.LocalizedNameString(raid.RaidIndex.ToString());
            summonStory.Text = Util.LocalizedContentsString(raid.RaidIndex.ToString());
            summonButton.IsEnabled = true;
            summonButton.IsVisible = true;
            summonDescription.IsVisible = false;
            summonTimer.IsVisible = false;
            // Stops a countdown left from an earlier page before this page may start its own.
            if (timer != null)
                StopCoroutine(timer);
            // Searches boss_spawn for the displayed boss and stops at the first entry with a
            // matching boss_index. A positive remain_sec swaps the button for the description and
            // a per-second countdown. With no match, the button stays visible.
            if (packet.boss_spawn != null)
            {
                System.Int32 count = packet.boss_spawn.Count;
                for (System.Int32 i = 0; i < count; ++i)
                {
                    var boss = packet.boss_spawn[i];
                    if (raid.RaidIndex == boss.boss_index)
                    {
                        if (boss.remain_sec > 0)
                        {
                            summonButton.IsVisible = false;
                            summonDescription.IsVisible = true;
                            summonTimer.IsVisible = true;
                            timer = CheckSummonTimer(boss);
                            StartCoroutine(timer);
                            break;
                        }
                        else
                        {
                            summonButton.IsVisible = true;
                            break;
                        }
                    }
                }
            }

            // Adds one DropItem row per equipment index. The first index that ItemMgr.Find cannot
            // resolve ends the loop, so no later entry is shown.
            var prefab = ResourcesMgr.LoadResource("UI/Camp/DropItem") as GameObject;
            System.Int32 length = raid.BossEquipments.Length;
            for (System.Int32 i = 0; i < length; ++i)
            {
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(raid.BossEquipments[i], true);
                if (item == null)
                    break;

                dfControl control = summonReward.AddPrefab(prefab);
                control.AllowSignalEvents = false;
                // Clicking a row hands its SDataItem to ViewInfo through the binding.
                ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
                binding.data = item;
                binding.click_binding = ViewInfo;
                Color32 color = Util.GetItemGradeColor(item.Grade);

                // Children of the row are matched by name; a child with any other name keeps its
                // prefab state.
                System.Int32 controlCount = control.Controls.Count;
                for (var j = 0; j < controlCount; ++j)
                {
                    dfControl sub_control = control.Controls[j];
                    switch (sub_control.name)
                    {
                        case "Icon":
                            dfSprite icon = sub_control as dfSprite;
                            icon.SpriteName = item.IconName;
                            break;
                        case "IconBack":
                            dfSprite icon_back = sub_control as dfSprite;
                            icon_back.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                            break;
                        case "Name":
                            dfLabel name = sub_control as dfLabel;
                            name.Text = Util.LocalizedNameString(item.Localize);
                            name.Color = color;
                            break;
                        case "Grade":
                            dfLabel grade = sub_control as dfLabel;
                            grade.Text = Util.GetItemGradeString(item.Grade);
                            grade.Color = color;
                            break;
                        // The step label is shown only for the two upgradeable categories and
                        // hidden otherwise, since every row comes from the same prefab.
                        case "Step":
                            if (item.Category == ItemCategory.UPGRADEABLE ||
                                item.Category == ItemCategory.LOCKED_UPGRADEABLE)
                            {
                                sub_control.IsVisible = true;
                                dfLabel step = sub_control as dfLabel;
                                step.Text = Util.GetItemGradeStep(item.Step);
                            }
                            else
                            {
                                sub_control.IsVisible = false;
                            }
                            break;
                    }
                }
            }

            // The button's first child is its price label: coin sprite markup, a space, then the
            // formatted SummonPrice.
            dfLabel label = summonButton.Controls[0] as dfLabel;
            label.Text = Util.SpriteMarkup("Icon_Guild_Coin_01") + " " + Util.ConvertNumberForm(raid.SummonPrice);
            // Guild grades are compared as numbers: a value above SUBMASTER disables summoning,
            // the same test SummonRaidBoss applies. An allowed rank still needs guild coin of at
            // least SummonPrice; otherwise the button is disabled and the price turns red.
            if (GuildGUI.Instance.Guild.grade > (System.Int16)GuildDutyType.SUBMASTER)
                summonButton.IsEnabled = false;
            else
            {
                if (GuildGUI.Instance.Guild.coin < raid.SummonPrice)
                {
                    summonButton.IsEnabled = false;
                    label.Color = Color.red;
                }
                else
                    summonButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Undoes SetSummonData: hides the page, drops and unloads the boss texture, removes the
        /// reward rows and nulls raid. raid must still be set here, since the unload path is built
        /// from raid.BossImage.
        /// </summary>
        private void ClearSummonData()
        {
            summon.IsVisible = false;

            summonProfile.Texture = null;
            ResourcesMgr.UnLoadResource("UI/Monster/" + raid.BossImage);

            Util.AllRemoveChildControl(summonReward);

            raid = null;
        }

        /// <summary>
        /// Asks the server to spawn boss curRaid at curDifficulty; the request is sent only for
        /// grades up to SUBMASTER, repeating the button's gate.
        /// </summary>
        public void SummonRaidBoss()
        {
            if (GuildGUI.Instance.Guild.grade <= (System.Int32)GuildDutyType.SUBMASTER)
                WebController.Instance.SummonGuildRaid(SystemDataMgr.Instance.GuildRaidMgr.dataList.Values.ToList()[curRaid][curDifficulty - 1].RaidIndex, (System.Byte)curDifficulty, OnSummonRaidBoss);
        }

        /// <summary>
        /// After a summon, switches to the progress page without refetching. The summon page is
        /// cleared, the new coin balance is stored, and the cached packet is rewritten as a fresh
        /// CHALLENGE with the full BattleEndTimer, no plays and no damage.
        /// </summary>
        private void OnSummonRaidBoss<T>(T data)
        {
            ClearSummonData();

            Res_GuildRaidBossSpwan _packet = data as Res_GuildRaidBossSpwan;
            GuildGUI.Instance.Guild.coin = _packet.remain_guild_coin;
            // raid is looked up again because ClearSummonData just nulled it, so BattleEndTimer
            // comes from this boss and difficulty.
            raid = SystemDataMgr.Instance.GuildRaidMgr.Find(SystemDataMgr.Instance.GuildRaidMgr.dataList.Values.ToList()[curRaid][curDifficulty - 1].RaidIndex, curDifficulty);
            packet.raid_boss_index = SystemDataMgr.Instance.GuildRaidMgr.dataList.Values.ToList()[curRaid][curDifficulty - 1].RaidIndex;
            packet.remain_play_sec = raid.BattleEndTimer;
            packet.play_count = 0;
            packet.minus_boss_hp = 0;
            packet.raid_type = (System.Byte)GuildRaidType.CHALLENGE;

            progressDifficultyButton[0].NormalBackgroundColor = progressDifficultyButton[0].FocusBackgroundColor;
            progressDifficultyButton[1].NormalBackgroundColor = progressDifficultyButton[1].DisabledColor;
            progressDifficultyButton[2].NormalBackgroundColor = progressDifficultyButton[2].DisabledColor;
            // SetProgressData reads packet.raid_boss_index, so the packet edits above must come
            // first.
            SetProgressData();
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("STARTGUILDRAID"));
            Util.PlayParticle("Particle/UI/UI_Guild_Inception_01");
        }

        /// <summary>
        /// Renders the progress page from packet and the raid row for raid_boss_index at
        /// curDifficulty: art, a restarted battle countdown, remaining HP, limits, tries left and
        /// drop rewards.
        /// </summary>
        private void SetProgressData()
        {
            summon.IsVisible = false;
            progress.IsVisible = true;
            result.IsVisible = false;
            member.IsVisible = false;
            contribution.IsVisible = false;

            raid = SystemDataMgr.Instance.GuildRaidMgr.Find(packet.raid_boss_index, curDifficulty);

            progressProfile.Texture = ResourcesMgr.LoadResource("UI/Monster/" + raid.BossImage) as Texture;
            progressName.Text = Util.LocalizedNameString(raid.RaidIndex.ToString());
            // The countdown decrements packet.remain_play_sec itself, so restarting it here, for
            // example on a difficulty change, continues from the current remaining time.
            if (timer != null)
                StopCoroutine(timer);
            timer = CheckProgressTimer();
            StartCoroutine(timer);
            // Remaining HP is TotalHealthPoint minus minus_boss_hp. With 1,000,000 total and
            // 250,000 dealt, the label reads 750,000 over 1,000,000 and the gauge sits at 750,000
            // on a 0 to 1,000,000 scale.
            progressHPLabel.Text = Util.ConvertNumberForm(raid.TotalHealthPoint - packet.minus_boss_hp) + " / " + Util.ConvertNumberForm(raid.TotalHealthPoint);
            progressHPGauge.MinValue = 0;
            progressHPGauge.MaxValue = raid.TotalHealthPoint;
            progressHPGauge.Value = raid.TotalHealthPoint - packet.minus_boss_hp;
            progressLimitTime.Text = Util.ConvertDetailCutTimeString((double)raid.IngameBattleTimer);
            progressContribution.Text = Util.ConvertNumberForm(raid.MaxContribution);
            progressButton.IsEnabled = true;
            // Tries left is LimitBattleCount minus play_count, so 3 - 1 = 2 goes into the start
            // text. Once play_count reaches the limit, the start button is disabled and the
            // tooltip text is shown instead.
            if (packet.play_count < raid.LimitBattleCount)
            {
                progressButton.IsEnabled = true;
                progressTryCount.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDSTARTBUTTON"), raid.LimitBattleCount - packet.play_count);
            }
            else
            {
                progressButton.IsEnabled = false;
                progressTryCount.Text = Util.LocalizedTooltipString("GUILDRAIDSTARTBUTTON");
            }

            // Drop rewards follow the summon page's row rules, including stopping at the first
            // unresolved item.
            var prefab = ResourcesMgr.LoadResource("UI/Camp/DropItem") as GameObject;

            System.Int32 length = raid.DropItems.Length;
            for (System.Int32 i = 0; i < length; ++i)
            {
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(raid.DropItems[i], true);
                if (item == null)
                    break;

                dfControl control = progressReward.AddPrefab(prefab);
                control.AllowSignalEvents = false;
                ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
                binding.data = item;
                binding.click_binding = ViewInfo;
                Color32 color = Util.GetItemGradeColor(item.Grade);

                System.Int32 controlCount = control.Controls.Count;
                for (System.Int32 j = 0; j < controlCount; ++j)
                {
                    dfControl sub_control = control.Controls[j];
                    switch (sub_control.name)
                    {
                        case "Icon":
                            dfSprite icon = sub_control as dfSprite;
                            icon.SpriteName = item.IconName;
                            break;
                        case "IconBack":
                            dfSprite icon_back = sub_control as dfSprite;
                            icon_back.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                            break;
                        case "Name":
                            dfLabel name = sub_control as dfLabel;
                            name.Text = Util.LocalizedNameString(item.Localize);
                            name.Color = color;
                            break;
                        case "Grade":
                            dfLabel grade = sub_control as dfLabel;
                            grade.Text = Util.GetItemGradeString(item.Grade);
                            grade.Color = color;
                            break;
                        case "Step":
                            if (item.Category == ItemCategory.UPGRADEABLE ||
                                item.Category == ItemCategory.LOCKED_UPGRADEABLE)
                            {
                                sub_control.IsVisible = true;
                                dfLabel step = sub_control as dfLabel;
                                step.Text = Util.GetItemGradeStep(item.Step);
                            }
                            else
                            {
                                sub_control.IsVisible = false;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each difficulty handler highlights its own button, greys the other two, stores the
        /// level, then rebuilds the page. Clearing must come first because it unloads the image
        /// named by the current raid, which SetProgressData then replaces with the row for the new
        /// level.
        /// </summary>
        public void OnDifficulty1()
        {
            progressDifficultyButton[0].NormalBackgroundColor = progressDifficultyButton[0].FocusBackgroundColor;
            progressDifficultyButton[1].NormalBackgroundColor = progressDifficultyButton[1].DisabledColor;
            progressDifficultyButton[2].NormalBackgroundColor = progressDifficultyButton[2].DisabledColor;
            curDifficulty = 1;

            ClearProgressData();
            SetProgressData();
        }

        public void OnDifficulty2()
        {
            progressDifficultyButton[0].NormalBackgroundColor = progressDifficultyButton[0].DisabledColor;
            progressDifficultyButton[1].NormalBackgroundColor = progressDifficultyButton[1].FocusBackgroundColor;
            progressDifficultyButton[2].NormalBackgroundColor = progressDifficultyButton[2].DisabledColor;
            curDifficulty = 2;

            ClearProgressData();
            SetProgressData();
        }

        public void OnDifficulty3()
        {
            progressDifficultyButton[0].NormalBackgroundColor = progressDifficultyButton[0].DisabledColor;
            progressDifficultyButton[1].NormalBackgroundColor = progressDifficultyButton[1].DisabledColor;
            progressDifficultyButton[2].NormalBackgroundColor = progressDifficultyButton[2].FocusBackgroundColor;
            curDifficulty = 3;

            ClearProgressData();
            SetProgressData();
        }

        /// <summary>
        /// Opens the helper picker by requesting the guild member list; OnGetSummonList renders the
        /// reply.
        /// </summary>
        public void SetSummonList()
        {
            WebController.Instance.GetGuildRaidMember(OnGetSummonList);
        }

        /// <summary>
        /// Builds the helper picker over the progress page, pre-selects helpers, shows tries left
        /// and routes the close button to OnCloseMemberList.
        /// </summary>
        private void OnGetSummonList<T>(T data)
        {
            progress.IsVisible = false;
            member.IsVisible = true;

            var _packet = data as Res_GuildRaidMemberList;
            if (_packet.mem_list != null)
            {
                // Sort order puts members under LimitHelpChance first (bool CompareTo ranks false
                // below true and the minus flips it), then higher character_level, then online
                // before offline. An available level-30 member therefore precedes an exhausted
                // level-50 one.
                _packet.mem_list.Sort(delegate(GuildBossMemberListData x, GuildBossMemberListData y)
                {
                    int result = (-(x.spwan_count < raid.LimitHelpChance).CompareTo((y.spwan_count < raid.LimitHelpChance)));

                    if (result == 0)
                    {
                        result = (-x.character_level.CompareTo(y.character_level));

                        if (result == 0)
                        {
                            result = (-(x.islogin.CompareTo(y.islogin)));
                        }
                    }

                    return result;
                });

                var prefab = ResourcesMgr.LoadResource("UI/Camp/SummonRaidMemberList") as GameObject;
                System.Int32 count = _packet.mem_list.Count;
                for (int i = 0; i < count; ++i)
                {
                    GuildBossMemberListData data_ = _packet.mem_list[i];
                    // The current player is left out, so they can't be picked as their own helper.
                    if (data_.character_sn == WebController.Instance.character_sn)
                        continue;
                    // A member can be summoned only while spwan_count is below LimitHelpChance; at
                    // 2 of 2 the button is disabled and shows the cannot-summon text.
                    bool enable = (data_.spwan_count < raid.LimitHelpChance);

                    dfControl control = memberList.AddPrefab(prefab);
                    control.AllowSignalEvents = false;
                    System.Int32 controlCount = control.Controls.Count;
                    for (var j = 0; j < controlCount; ++j)
                    {
                        dfControl sub_control = control.Controls[j];
                        switch (sub_control.name)
                        {
                            case "Name":
                                dfLabel name = sub_control as dfLabel; 
                                name.Text = data_.character_name;
                                break;
                            case "Level":
                                dfLabel level = sub_control as dfLabel;
                                level.Text = string.Format(Util.LocalizedContentsString("LEVEL"), data_.character_level);
                                break;
                            case "Limit":
                                dfLabel limit = sub_control as dfLabel;
                                limit.Text = data_.spwan_count + " / " + raid.LimitHelpChance;
                                break;
                            case "Online":
                                dfSprite online = sub_control as dfSprite;
                                online.SpriteName = (data_.islogin ? "Icon_Online" : "Icon_Offline");
                                break;
                            case "Summon":
                                // Registers the button for SelectMember to restyle later;
                                // member_control must have been cleared, since Add rejects a
                                // character_sn already present.
                                member_control.Add(data_.character_sn, sub_control);
                                dfButton button = sub_control as dfButton;
                                button.Text = enable ? Util.LocalizedNameString("SUMMONFRIENDS") : Util.LocalizedNameString("CANNOTSUMMON");
                                button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Green";
                                button.IsInteractive = enable;
                                button.IsEnabled = enable;
                                ButtonDataBinding binding = sub_control.GetComponent<ButtonDataBinding>();
                                binding.data = data_;
                                binding.click_binding = SelectMember;
                                // Click is called on the binding whose handler was just set to
                                // SelectMember, for enabled rows while fewer than max_summon are
                                // chosen. With the sort above, this aims at the first available
                                // members in list order.
                                if (enable && summon_member.Count < max_summon)
                                    binding.Click();
                                break;
                            case "Info":
                                ButtonDataBinding binding_ = sub_control.GetComponent<ButtonDataBinding>();
                                binding_.data = data_;
                                binding_.click_binding = ViewFriend;
                                break;
                        }
                    }
                }
            }

            // Applies the tries-left rule from SetProgressData to the picker's label; it also sets
            // progressButton, which sits on the hidden progress page.
            if (packet.play_count < raid.LimitBattleCount)
            {
                progressButton.IsEnabled = true;
                memberTryCount.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDSTARTBUTTON"), raid.LimitBattleCount - packet.play_count);
            }
            else
            {
                progressButton.IsEnabled = false;
                memberTryCount.Text = Util.LocalizedTooltipString("GUILDRAIDSTARTBUTTON");
            }

            CampMgr.Instance.SetCloseAction(OnCloseMemberList);
            CampMgr.Instance.EnableClose(true);
        }

        /// <summary>
        /// Toggles a member in summon_member. An unselected member is added only while fewer than
        /// max_summon are chosen, and their button turns red with cancel text. A selected member is
        /// removed and gets the green summon button back. With max 2 and A and B chosen, clicking C
        /// changes nothing and clicking A leaves one chosen.
        /// </summary>
        private void SelectMember<T>(T data)
        {
            GuildBossMemberListData data_ = (data as GuildBossMemberListData);
            if (summon_member.Contains(data_.character_sn) == false)
            {
                if (summon_member.Count < max_summon)
                {
                    summon_member.Add(data_.character_sn);

                    dfButton button = member_control[data_.character_sn] as dfButton;
                    button.Text = Util.LocalizedNameString("SUMMONCANCEL");
                    button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Red";
                }
            }
            else
            {
                summon_member.Remove(data_.character_sn);

                dfButton button = member_control[data_.character_sn] as dfButton;
                button.Text = Util.LocalizedNameString("SUMMONFRIENDS");
                button.PressedSprite = button.HoverSprite = button.FocusSprite = button.BackgroundSprite = "Button_Button_Green";
            }

            // Shows the chosen count against max_summon, such as 1 and 2.
            memberSummomCount.Text = string.Format(Util.LocalizedContentsString("SUMMONGUILDMEMBERCOUNT"), summon_member.Count, max_summon);
        }

        /// <summary>
        /// Close action for the picker: drops the selections and rows, then shows the progress page
        /// again.
        /// </summary>
        private void OnCloseMemberList()
        {
            ClearMemberList();

            member.IsVisible = false;
            progress.IsVisible = true;
        }

        private void ClearMemberList()
        {
            summon_member.Clear();
            member_control.Clear();
            Util.AllRemoveChildControl(memberList);
        }

        /// <summary>
        /// Starts the battle with the displayed row's index, that row's own Difficulty field and
        /// the chosen helpers; raid must be set, so the progress page has to be rendered.
        /// </summary>
        public void CreateGuildRaid()
        {
            WebController.Instance.CreateGuildRaid(raid.RaidIndex, (Byte)raid.Difficulty, summon_member, OnCreateGuildRaid);
        }

        /// <summary>
        /// Passes the server response and the raid row to the game side, then leaves the camp for
        /// the battle.
        /// </summary>
        private void OnCreateGuildRaid<T>(T data)
        {
            Res_GuildRaidBossCreate _packet = data as Res_GuildRaidBossCreate;
            GameMgr.response = _packet;
            GuildRaidMgr.GuildRaidData = raid;
            CampMgr.Instance.GoToGame();
        }

        /// <summary>
        /// Undoes SetProgressData; raid must still be set because the unload path uses
        /// raid.BossImage. The countdown keeps running here.
        /// </summary>
        private void ClearProgressData()
        {
            progress.IsVisible = false;

            progressProfile.Texture = null;
            ResourcesMgr.UnLoadResource("UI/Monster/" + raid.BossImage);

            Util.AllRemoveChildControl(progressReward);

            raid = null;
        }

        /// <summary>
        /// Renders the result page: art, success or failure title, the player's rank and
        /// contribution, the reward tier reached, and a button that either collects the reward or
        /// ends the raid once the end countdown runs out.
        /// </summary>
        private void SetResultData()
        {
            summon.IsVisible = false;
            progress.IsVisible = false;
            result.IsVisible = true;
            member.IsVisible = false;
            contribution.IsVisible = false;

            // The result page always reads the NORMAL-level row for raid_boss_index, whatever
            // curDifficulty is, and takes the reward table from that row's RewardIndex.
            raid = SystemDataMgr.Instance.GuildRaidMgr.Find(packet.raid_boss_index, (int)GuildRaidLevel.NORMAL);
            SDataGuildRaidReward reward = SystemDataMgr.Instance.GuildRaidRewardMgr.Find(raid.RewardIndex);
            resultProfile.Texture = ResourcesMgr.LoadResource("UI/Monster/" + raid.BossImage) as Texture;
            resultName.Text = Util.LocalizedNameString(raid.RaidIndex.ToString());
            switch ((GuildRaidType)packet.raid_type)
            {
                case GuildRaidType.COMPLETE:
                    resultTitle.Text = Util.LocalizedNameString("GUILDRAIDSUCCESS");
                    // Contribution is attack_point plus help_point, shown as attack followed by
                    // help in brackets; a total of zero shows dashes for rank and contribution.
                    System.Int32 point = (packet.attack_point + packet.help_point);
                    if (point > 0)
                    {
                        resultRank.Text = packet.my_rank.ToString();
                        resultContribution.Text = Util.ConvertNumberForm(packet.attack_point) + " (" + Util.ConvertNumberForm(packet.help_point) + ')';
                    }
                    else
                    {
                        resultRank.Text = "-";
                        resultContribution.Text = "-";
                    }

                    // Picks the first group, checked from 1 to 5, whose RewardCondition the total
                    // reaches, which gives the best tier when conditions run from highest to
                    // lowest. With conditions 1000/500/200/100/50, a total of 300 fails groups 1
                    // and 2 and selects group 3, and a total of 40 shows a dash.
                    if (point >= reward.RewardCondition_Group1)
                    {
                        var item = SystemDataMgr.Instance.ItemMgr.Find(reward.RewardItemIndex_Group1, false);
                        // The format receives the tier's guild fame, then the item text: icon
                        // markup, the name in its grade colour, a space and the amount.
                        resultReward.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDREWARDGROUP"),
                                        reward.RewardGuildFame_Group1,
                                        Util.SpriteMarkup(item.IconName) + string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)),
                                        Util.LocalizedNameString(item.Localize)) + ' ' + reward.RewardItemAmount_Group1);
                    }
                    else if (point >= reward.RewardCondition_Group2)
                    {
                        var item = SystemDataMgr.Instance.ItemMgr.Find(reward.RewardItemIndex_Group2, false);
                        resultReward.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDREWARDGROUP"),
                            reward.RewardGuildFame_Group2,
                            Util.SpriteMarkup(item.IconName) + string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)),
                                        Util.LocalizedNameString(item.Localize)) + ' ' + reward.RewardItemAmount_Group2);
                    }
                    else if (point >= reward.RewardCondition_Group3)
                    {
                        var item = SystemDataMgr.Instance.ItemMgr.Find(reward.RewardItemIndex_Group3, false);
                        resultReward.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDREWARDGROUP"),
                            reward.RewardGuildFame_Group3,
                            Util.SpriteMarkup(item.IconName) + string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)),
                                        Util.LocalizedNameString(item.Localize)) + ' ' + reward.RewardItemAmount_Group3);
                    }
                    else if (point >= reward.RewardCondition_Group4)
                    {
                        var item = SystemDataMgr.Instance.ItemMgr.Find(reward.RewardItemIndex_Group4, false);
                        resultReward.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDREWARDGROUP"),
                            reward.RewardGuildFame_Group4,
                            Util.SpriteMarkup(item.IconName) + string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)),
                                        Util.LocalizedNameString(item.Localize)) + ' ' + reward.RewardItemAmount_Group4);
                    }
                    else if (point >= reward.RewardCondition_Group5)
                    {
                        var item = SystemDataMgr.Instance.ItemMgr.Find(reward.RewardItemIndex_Group5, false);
                        resultReward.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDREWARDGROUP"),
                            reward.RewardGuildFame_Group5,
                             Util.SpriteMarkup(item.IconName) + string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)),
                                        Util.LocalizedNameString(item.Localize)) + ' ' + reward.RewardItemAmount_Group5);
                    }
                    else
                    {
                        resultReward.Text = "-";
                    }

                    // The collect button is offered only when the reward isn't marked collected
                    // and attack_point alone, without help_point, reaches group 5's condition.
                    // CloseRaidBoss uses the same test to choose between collecting and closing.
                    if (packet.getrewad == false && packet.attack_point >= reward.RewardCondition_Group5)
                    {
                        resultButton.BackgroundSprite = "Button_Button_Green";
                        resultButton.Text = Util.LocalizedNameString("GETGUILDRAIDREWARD");
                    }
                    else
                    {
                        // Otherwise the end button starts disabled; CheckResultTimer enables it
                        // when its countdown reaches zero.
                        resultButton.IsEnabled = false;
                        resultButton.BackgroundSprite = "Button_Button_Red";
                        resultButton.Text = Util.LocalizedNameString("ENDGUILDRAID");
                    }
                    break;
                // A defeat shows rank and contribution as above but never offers a reward.
                case GuildRaidType.DEFEAT:
                    resultTitle.Text = Util.LocalizedNameString("GUILDRAIDFAIL");
                    if ((packet.attack_point + packet.help_point) > 0)
                    {
                        resultRank.Text = packet.my_rank.ToString();
                        resultContribution.Text = Util.ConvertNumberForm(packet.attack_point) + " (" + Util.ConvertNumberForm(packet.help_point) + ')';
                    }
                    else
                    {
                        resultRank.Text = "-";
                        resultContribution.Text = "-";
                    }

                    resultReward.Text = "-";
                    resultButton.IsEnabled = false;
                    resultButton.BackgroundSprite = "Button_Button_Red";
                    resultButton.Text = Util.LocalizedNameString("ENDGUILDRAID");
                    break;
            }

            // The end countdown copies remain_play_sec into its own counter, so the cached field
            // keeps its value.
            if (timer != null)
                StopCoroutine(timer);
            timer = CheckResultTimer(packet.remain_play_sec);
            StartCoroutine(timer);
        }

        /// <summary>
        /// Undoes SetResultData; raid must still be set for the image path.
        /// </summary>
        private void ClearResultData()
        {
            result.IsVisible = false;

            resultProfile.Texture = null;
            ResourcesMgr.UnLoadResource("UI/Monster/" + raid.BossImage);

            raid = null;
        }

        /// <summary>
        /// Result page button action. While the collect test from SetResultData holds, it requests
        /// the reward; otherwise it asks the server to close the raid. Both requests send
        /// curDifficulty.
        /// </summary>
        public void CloseRaidBoss()
        {
            SDataGuildRaidReward reward = SystemDataMgr.Instance.GuildRaidRewardMgr.Find(raid.RewardIndex);
            if (((GuildRaidType)packet.raid_type == GuildRaidType.COMPLETE) && 
                packet.getrewad == false && 
                packet.attack_point >= reward.RewardCondition_Group5)
                WebController.Instance.GetGuildRaidReward(packet.raid_boss_index, (System.Byte)curDifficulty, OnGetGuildRaidReward);
            else
                WebController.Instance.CloseGuildRaid(packet.raid_boss_index, (System.Byte)curDifficulty, OnCloseRaidBoss);
        }

        /// <summary>
        /// Shows the granted items in the confirm dialog, then turns the button into a disabled end
        /// button so the reward can't be requested again from this page.
        /// </summary>
        private void OnGetGuildRaidReward<T>(T data)
        {
            Res_GuildRaidReward _packet = data as Res_GuildRaidReward;
            resultRewardConfirm.Init(_packet.reward_item, OnCloseGuildRaidReward);
            resultButton.IsEnabled = false;
            resultButton.BackgroundSprite = "Button_Button_Red";
            resultButton.Text = Util.LocalizedNameString("ENDGUILDRAID");
        }

        private void OnCloseGuildRaidReward()
        {
            packet.getrewad = false;
        }


        /// <summary>
        /// Once the server closes the raid, Select resets the tab and refetches the raid state.
        /// </summary>
        private void OnCloseRaidBoss<T>(T data)
        {
            Select();
        }

        /// <summary>
        /// Opens the contribution ranking; closing stays blocked until OnRaidRankList has built it.
        /// </summary>
        public void GetRaidRankList()
        {
            CampMgr.Instance.EnableClose(false);
            WebController.Instance.GetGuildRaidContribution(OnRaidRankList);
        }

        /// <summary>
        /// Builds the ranking over the progress or result page. It fills six tier headers from the
        /// displayed raid's reward table, then adds one row per member with a non-zero total,
        /// highest first. It also sets the close action back to the previous page, and it needs
        /// raid set.
        /// </summary>
        private void OnRaidRankList<T>(T data)
        {
            progress.IsVisible = false;
            result.IsVisible = false;
            contribution.IsVisible = true;
            Res_GuildRaidMemberContribution _packet = data as Res_GuildRaidMemberContribution;

            SDataGuildRaidReward reward = SystemDataMgr.Instance.GuildRaidRewardMgr.Find(raid.RewardIndex);
            var reward_format = SystemDataMgr.Instance.LocalizeMgr.Find("GUILDRAIDREWARDGROUP");
            // Headers 0 to 4 describe groups 1 to 5 using the name and contents texts of
            // GUILDRAIDREWARDGROUP; header 5 takes its tooltip text with group 5's threshold and
            // an empty reward text.
            SetRankGroupData(0, reward_format.Name, reward_format.Contents,
                reward.RewardCondition_Group1, reward.RewardGuildFame_Group1, reward.RewardItemIndex_Group1, reward.RewardItemAmount_Group1);
            SetRankGroupData(1, reward_format.Name, reward_format.Contents,
                reward.RewardCondition_Group2, reward.RewardGuildFame_Group2, reward.RewardItemIndex_Group2, reward.RewardItemAmount_Group2);
            SetRankGroupData(2, reward_format.Name, reward_format.Contents,
                reward.RewardCondition_Group3, reward.RewardGuildFame_Group3, reward.RewardItemIndex_Group3, reward.RewardItemAmount_Group3);
            SetRankGroupData(3, reward_format.Name, reward_format.Contents,
                reward.RewardCondition_Group4, reward.RewardGuildFame_Group4, reward.RewardItemIndex_Group4, reward.RewardItemAmount_Group4);
            SetRankGroupData(4, reward_format.Name, reward_format.Contents,
                reward.RewardCondition_Group5, reward.RewardGuildFame_Group5, reward.RewardItemIndex_Group5, reward.RewardItemAmount_Group5);
            SetRankGroupData(5, reward_format.Tooltip, string.Empty,
                reward.RewardCondition_Group5, reward.RewardGuildFame_Group5, 0, 0);

            if (_packet.mem_list != null && _packet.mem_list.Count > 0)
            {
                var prefab = ResourcesMgr.LoadResource("UI/Guild/GuildRaidRankList") as GameObject;

                _packet.mem_list.Sort(delegate(GuildBossMemberContributionData x, GuildBossMemberContributionData y)
                {
                    // Descending by attack_point plus help_point.
                    return -(x.attack_point + x.help_point).CompareTo((y.attack_point + y.help_point));
                });

                System.Int32 count = _packet.mem_list.Count;
                for (int i = 0; i < count; ++i)
                {
                    GuildBossMemberContributionData data_ = _packet.mem_list[i];
                    // Zero totals are skipped. Since they sort after positive totals, the ranks
                    // written from i + 1 stay consecutive as long as no total is negative.
                    System.Int32 contribution = (data_.attack_point + data_.help_point);
                    if (contribution == 0)
                        continue;

                    dfControl control = contributionList.AddPrefab(prefab);
                    control.AllowSignalEvents = false;
                    // Calls SetRankGroup for the tier the total reaches: group 1 is tested on its
                    // own, then groups 2 to 5 as one chain. Header index k holds group k + 1.
                    if (contribution >= reward.RewardCondition_Group1)
                        SetRankGroup(1);
                    if (contribution >= reward.RewardCondition_Group2)
                        SetRankGroup(2);
                    else if (contribution >= reward.RewardCondition_Group3)
                        SetRankGroup(3);
                    else if (contribution >= reward.RewardCondition_Group4)
                        SetRankGroup(4);
                    else if (contribution >= reward.RewardCondition_Group5)
                        SetRankGroup(5);

                    System.Int32 controlCount = control.Controls.Count;
                    for (var j = 0; j < controlCount; ++j)
                    {
                        dfControl sub_control = control.Controls[j];
                        switch (sub_control.name)
                        {
                            case "Rank":
                                dfLabel rank = sub_control as dfLabel;
                                rank.Text = (i + 1).ToString();
                                break;
                            case "Name":
                                string grade = string.Empty;
                                // Duty text for the three known grades; any other grade leaves the
                                // second line empty.
                                switch ((GuildDutyType)data_.grade)
                                {
                                    case GuildDutyType.MASTER: grade = Util.LocalizedNameString("GUILDMASTER"); break;
                                    case GuildDutyType.SUBMASTER: grade = Util.LocalizedNameString("GUILDSUBMASTER"); break;
                                    case GuildDutyType.MEMBER: grade = Util.LocalizedNameString("GUILDMEMBER"); break;
                                }
                                dfLabel name = sub_control as dfLabel;
                                // Two lines: level and name, then the duty text.
                                name.Text = "Lv." + data_.character_level + ' ' + data_.character_name + '\n' + grade;
                                break;
                            case "Contribution":
                                dfLabel gain = sub_control as dfLabel;
                                gain.Text = Util.ConvertNumberForm(data_.attack_point) + " (" + Util.ConvertNumberForm(data_.help_point) + ')';
                                break;
                            case "Info":
                                ButtonDataBinding binding_ = sub_control.GetComponent<ButtonDataBinding>();
                                binding_.data = data_;
                                binding_.click_binding = ViewRanker;
                                break;
                        }
                    }
                }
            }

            CampMgr.Instance.SetCloseAction(OnCloseRankList);
            CampMgr.Instance.EnableClose(true);
        }


        /// <summary>
        /// Fills one header in contributionGroup. The Group label formats the threshold into the
        /// group text, and the Reward label formats fame and the item text into the reward text.
        /// reward_index is looked up through ItemMgr.Find even when the reward text is empty.
        /// </summary>
        private void SetRankGroupData(System.Int32 index, string group, string reward, System.Int32 contribution, System.Int32 fame, System.Int32 reward_index, System.Int32 reward_amount)
        {
            var item = SystemDataMgr.Instance.ItemMgr.Find(reward_index, true);
            dfControl control = contributionGroup[index];
            System.Int32 controlCount = control.Controls.Count;
            for (var j = 0; j < controlCount; ++j)
            {
                dfControl sub_control = control.Controls[j];
                switch (sub_control.name)
                {
                    case "Group":
                        dfLabel group_label = sub_control as dfLabel;
                        group_label.Text = string.Format(group, Util.ConvertNumberForm(contribution));
                        break;
                    case "Reward":
                        dfLabel reward_label = sub_control as dfLabel;
                        reward_label.Text = string.Format(reward,
                            Util.ConvertNumberForm(fame),
                            Util.SpriteMarkup(item.IconName) + string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)),
                                        Util.LocalizedNameString(item.Localize)) + ' ' + reward_amount);
                        break;
                }
            }
        }

        /// <summary>
        /// Calls BringToFront on each header from index group to the last; group 3 with six headers
        /// touches indices 3, 4 and 5, which are groups 4, 5 and the below-tier header.
        /// </summary>
        private void SetRankGroup(System.Int32 group)
        {
            for (System.Int32 i = group; i < contributionGroup.Length; ++i)
            {
                contributionGroup[i].BringToFront();
            }
        }

        /// <summary>
        /// Close action for the ranking: removes the rows, then shows the progress page for a
        /// running raid or the result page for a finished one.
        /// </summary>
        private void OnCloseRankList()
        {
            ClearRankList();

            contribution.IsVisible = false;
            switch ((GuildRaidType)packet.raid_type)
            {
                case GuildRaidType.CHALLENGE:
                    progress.IsVisible = true;
                    break;
                case GuildRaidType.COMPLETE:
                case GuildRaidType.DEFEAT:
                    result.IsVisible = true;
                    break;
            }
        }

        /// <summary>
        /// Empties contributionList but keeps the six headers. They move to the list's parent first
        /// so AllRemoveChildControl leaves them, then move back into the list for the next build.
        /// </summary>
        private void ClearRankList()
        {
            for (System.Int32 i = 0; i < contributionGroup.Length; ++i)
            {
                contributionList.Parent.AddControl(contributionGroup[i]);
            }
            Util.AllRemoveChildControl(contributionList);
            for (System.Int32 i = 0; i < contributionGroup.Length; ++i)
            {
                contributionList.AddControl(contributionGroup[i]);
            }
        }

        /// <summary>
        /// Runs on leaving the tab: clears the page that the cached raid_type implies, plus the
        /// picker and ranking during a challenge, then stops the countdown. The Clear* calls read
        /// raid, so they rely on that page having been rendered.
        /// </summary>
        public override void Unselect()
        {
            if (packet != null)
            {
                switch ((GuildRaidType)packet.raid_type)
                {
                    case GuildRaidType.NO_RAID:
                        ClearSummonData();
                        break;
                    case GuildRaidType.CHALLENGE:
                        ClearProgressData();
                        ClearMemberList();
                        ClearRankList();
                        break;
                    case GuildRaidType.COMPLETE:
                    case GuildRaidType.DEFEAT:
                        ClearResultData();
                        break;
                }
            }

            if (timer != null)
                StopCoroutine(timer);
            timer = null;
        }

        /// <summary>
        /// Opens item details for a reward row clicked on the summon or progress page.
        /// </summary>
        public void ViewInfo<T>(T data)
        {
            CampMgr.Instance.ItemInformation(data);
        }

        /// <summary>
        /// The picker's and the ranking's Info buttons both fetch the member's character by
        /// character_sn and show it through OnViewUserInfo.
        /// </summary>
        private void ViewFriend<T>(T data)
        {
            GuildBossMemberListData data_ = data as GuildBossMemberListData;
            WebController.Instance.GetFriendsInfo(data_.character_sn, OnViewUserInfo);
        }

        private void ViewRanker<T>(T data)
        {
            GuildBossMemberContributionData data_ = data as GuildBossMemberContributionData;
            WebController.Instance.GetFriendsInfo(data_.character_sn, OnViewUserInfo);
        }

        private void OnViewUserInfo<T>(T data)
        {
            Res_GetOtherCharacterData _packet = data as Res_GetOtherCharacterData;
            UserInformation.Instance.Init(_packet.character_data);
        }

        /// <summary>
        /// Summon cooldown: rewrites the label each second and decrements remain_sec of the given
        /// spawn entry. At zero it restores the summon button, hides the countdown and clears
        /// timer.
        /// </summary>
        private IEnumerator CheckSummonTimer(GuildBossSpwanData spawn)
        {
            while (spawn.remain_sec > 0)
            {
                summonTimer.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDSUMMONTIMER"), Util.ConvertDetailCutTimeString((double)spawn.remain_sec));
                yield return new WaitForSeconds(1.0f);
                --spawn.remain_sec;
            }

            summonTimer.IsVisible = false;
            summonButton.IsVisible = true;
            summonDescription.IsVisible = false;
            timer = null;
        }

        /// <summary>
        /// Battle countdown on the cached packet: decrementing packet.remain_play_sec lets the time
        /// survive page rebuilds, and at zero Select fetches the raid's next state.
        /// </summary>
        private IEnumerator CheckProgressTimer()
        {
            while (packet.remain_play_sec > 0)
            {
                progressTimer.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDBATTLETIMER"), Util.ConvertDetailCutTimeString((double)packet.remain_play_sec));
                yield return new WaitForSeconds(1.0f);
                --packet.remain_play_sec;
            }
            timer = null;
            Select();
        }

        /// <summary>
        /// End countdown on a local copy of the seconds. At zero it enables the end button and sets
        /// getrewad to true, so CloseRaidBoss then closes the raid instead of requesting a reward.
        /// </summary>
        private IEnumerator CheckResultTimer(System.Int32 sec)
        {
            while (sec > 0)
            {
                resultTimer.Text = string.Format(Util.LocalizedContentsString("GUILDRAIDENDTIMER"), Util.ConvertDetailCutTimeString((double)sec));
                yield return new WaitForSeconds(1.0f);
                --sec;
            }

            resultButton.IsEnabled = true;
            resultButton.BackgroundSprite = "Button_Button_Red";
            resultButton.Text = Util.LocalizedNameString("ENDGUILDRAID");
            resultTimer.Text = Util.LocalizedContentsString("ENDGUILDRAID");
            packet.getrewad = true;
            timer = null;
        }
    }
}
