/*
 * Runs a camp section for a timed, ranked boss challenge. It reads the task state from the
 * BloodMemoryTaskViewer found in the scene and loads challenge definitions from an asset bundle
 * into BmMgr. It then asks WebController for either the player's own entry or the ranking list.
 * The replies fill either the main panel (texts, profile textures, price, top ranks, rewards) or
 * the rank panel, and each reply first checks that this section is still CampMgr's current one, so
 * replies that arrive late are dropped. Closing is blocked while a request is pending, and Clear
 * undoes what one visit built.
 */
using System;
using System.Collections;
using BMNet;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace Ire
{
    public class BloodMemory : Section
    {
        public dfLabel title;
        public dfLabel bossStory;
        public dfLabel boss;
        public dfLabel time;
        public dfLabel price;
        public dfTextureSprite bossProfile;
        public dfLabel player;
        public dfTextureSprite playerProfile;
        public dfButton start;
        public dfPanel rankPanel;
        public dfScrollPanel rankList;
        public dfLabel rankTitle;
        public dfLabel nextSeason;
        /// <summary>
        /// Reward-group header controls kept as children of rankList. Index 0 is the winner header,
        /// and indexes 1 to 3 show the RankGroup1 to RankGroup3 rewards in
        /// OnGetBloodMemoryRankList.
        /// </summary>
        public dfControl[] rankGroup;
        public dfScrollPanel ranks;
        public dfPanel reward;
        public dfLabel rewardTitle;
        public dfPanel winnerReward;
        public dfPanel clearReward;
        public dfPanel rank1Reward;
        public dfPanel rank2Reward;
        public dfPanel rank3Reward;
        public dfLabel rankRefresh;
        /// <summary>
        /// Challenge definition resolved through BmMgr from the bm_index of the latest server
        /// reply; reward and header texts are read from it.
        /// </summary>
        SDataBloodMemory bm_data = null;
        /// <summary>
        /// Set by SetData; CreateBloodMemory sends its Index, so the main panel must have been
        /// filled before a run can be created.
        /// </summary>
        SDataQuest quest_data = null;
        /// <summary>
        /// Resource path of the loaded boss texture, kept so that Clear can unload it and then
        /// reset it to empty.
        /// </summary>
        string boss_key = string.Empty;
        string player_key = string.Empty;
        /// <summary>
        /// Found in ViewSection. Its Task.status, Task.bm_index and RemainSec drive every branch
        /// below, so ViewSection must run before the other methods.
        /// </summary>
        BloodMemoryTaskViewer viewer;

        /// <summary>
        /// Comparison for List.Sort. It orders by ascending rank_no but pushes unranked entries
        /// (rank_no 0) to the end, so ranks 3, 0, 1 sort as 1, 3, 0. Two unranked entries fall
        /// through to return 0 and count as equal.
        /// </summary>
        int SortByRank(BloodMemoryRankData rank1, BloodMemoryRankData rank2)
        {
            if (rank1.rank_no == 0 || rank2.rank_no == 0)
            {
                if (rank1.rank_no == 0)
                {
                    return 1;
                }
                else if (rank2.rank_no == 0)
                {
                    return -1;
                }
            }
            else
            {
                return rank1.rank_no.CompareTo(rank2.rank_no);
            }

            return 0;
        }

        /// <summary>
        /// For a task already in Pass state, the section is shown only to toast the season end and
        /// close. Otherwise closing is disabled, and base.ViewSection is deferred until a web reply
        /// arrives.
        /// </summary>
        public override void ViewSection()
        {
            viewer = UnityEngine.Object.FindObjectOfType<BloodMemoryTaskViewer>();

            if (viewer.Task.status == (int)ExpeditionMgr.State.Pass)
            {
                base.ViewSection();

                CampMgr.Instance.AddToast(Util.LocalizedContentsString("ENDHUNTSEASON"));
                CampMgr.Instance.Close();
                CampMgr.Instance.EnableClose(true);
            }
            else
            {
                CampMgr.Instance.EnableClose(false);
                StartCoroutine(LoadBloodMemoryData());
            }
        }

        /// <summary>
        /// Coroutine that waits for the asset bundle, copies its data into BmMgr and unloads the
        /// bundle before any web request. This ordering lets the reply's bm_index be resolved later
        /// with BmMgr.Find.
        /// </summary>
        IEnumerator LoadBloodMemoryData()
        {
            string data_key = "bloodmemory.10birds";
            yield return ResourcesMgr.LoadAssetBundle(data_key);
            SystemData_BloodMemory bloodmemory = ResourcesMgr.GetAssetBundle(data_key, "SystemData_BloodMemory") as SystemData_BloodMemory;
            SystemDataMgr.Instance.BmMgr.Initialize(bloodmemory.data);
            ResourcesMgr.UnloadAssetBundle(data_key);

            // 랭크가 폐지됐는지, 아직 진행되는 상태인지를 판단
            if (viewer.Task.status == (int)ExpeditionMgr.State.Rank)
            {
                // In Rank state the player's own data is requested; every other state goes
                // straight to the ranking list, which is then shown as the final ranking.
                GetBloodMemoryData();
            }
            else
            {
                WebController.Instance.GetBloodMemoryRankList(viewer.Task.bm_index, OnGetBloodMemoryRankList);
            }
        }

        /// <summary>
        /// With season time left, it requests the player's data for the current bm_index. With none
        /// left, it shows the section, toasts the season end, closes it and re-enables the close
        /// button.
        /// </summary>
        void GetBloodMemoryData()
        {
            if (viewer.RemainSec() > 0)
            {
                WebController.Instance.GetBloodMemoryData(viewer.Task.bm_index, OnGetBloodMemoryData);
            }
            else
            {
                base.ViewSection();
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("ENDHUNTSEASON"));
                CampMgr.Instance.Close();
                CampMgr.Instance.EnableClose(true);
            }
        }

        /// <summary>
        /// Fills the main panel for one challenge. The quest is looked up with second argument 1,
        /// and its Boss gives the monster whose Localize key names the boss label and tooltip.
        /// </summary>
        void SetData(SDataBloodMemory bm, int try_count)
        {
            quest_data = SystemDataMgr.Instance.QuestMgr.Find(bm.Index, 1);
            var boss_data = SystemDataMgr.Instance.MonsterMgr.Find(quest_data.Boss);

            title.Text = Util.LocalizedNameString(bm.Index.ToString());
            bossStory.Text = Util.LocalizedContentsString(bm.Index.ToString());
            boss.Text = Util.LocalizedNameString(boss_data.Localize.ToString());
            player.Text = Util.LocalizedNameString(bm.PlayerCharacter.ToString());

            // Starts the once-per-second timer for the countdown and the start button; Clear stops
            // it through StopAllCoroutines.
            StartCoroutine(CheckTime());

            var ticketdata = SystemDataMgr.Instance.ItemMgr.Find(96015);
            // The price grows with the number of tries: with try_count 3 and a BuyPrice of 20 for
            // item 96015, the label shows 60 after the Icon_Bone sprite.
            var charge_price = try_count * ticketdata.BuyPrice;
            price.Text = Util.SpriteMarkup("Icon_Bone") + " " + charge_price.ToString();

            // The path is kept in boss_key so that Clear can unload this texture.
            boss_key = "BloodMemory/" + bm.TargetTexture;
            var target = ResourcesMgr.LoadResource(boss_key) as Texture2D;
            bossProfile.Texture = target;
            bossProfile.Tooltip = Util.LocalizedTooltipString(boss_data.Localize.ToString());

            player_key = "BloodMemory/" + bm.PlayerTexture;
            var myclass = ResourcesMgr.LoadResource(player_key) as Texture2D;
            playerProfile.Texture = myclass;
            playerProfile.Tooltip = Util.LocalizedTooltipString(bm.PlayerCharacter.ToString());
        }

        /// <summary>
        /// Loops every second while season time remains, enabling start, refreshing the countdown
        /// text and setting the price colour. When time runs out, it toasts the season end, closes
        /// the section and ends the loop.
        /// </summary>
        IEnumerator CheckTime()
        {
            while (true)
            {
                if (viewer.RemainSec() > 0)
                {
                    start.IsEnabled = true;
                    time.Text = string.Format(Util.LocalizedContentsString("BLOODMEMORYTIMER"), Util.ConvertDetailTimeString(viewer.RemainSec()));
                    price.Color = new Color32(255, 194, 29, 255);
                }
                else
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("ENDHUNTSEASON"));
                    CampMgr.Instance.Close();
                    break;
                }
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Adds one BloodMemoryRankList row per ranker, in rank order, to the ranks scroll panel.
        /// If no ranker shares the player's character_sn, it then appends a row for the player's
        /// own entry.
        /// </summary>
        void SetTopRank(SDataBloodMemory bm, List<BloodMemoryRankData> rankers, BloodMemoryRankData mine)
        {
            var prefab = ResourcesMgr.LoadResource("UI/Camp/BloodMemoryRankList") as GameObject;

            bool mine_listed = false;
            if (ranks != null)
            {
                // Sorts the reply's list in place, so unranked entries come after the ranked ones.
                rankers.Sort(SortByRank);
                var len = rankers.Count;
                for (int i = 0; i < len; ++i)
                {
                    var rank = rankers[i];

                    if (rank.character_sn == mine.character_sn)
                    {
                        mine_listed = true;
                    }

                    var control = ranks.AddPrefab(prefab);
                    control.AllowSignalEvents = false;
                    SetRankData(bm, control, rank);
                }
            }

            if (!mine_listed)
            {
                var control = ranks.AddPrefab(prefab);
                control.AllowSignalEvents = false;
                SetRankData(bm, control, mine);
            }

            prefab = null;
        }

        /// <summary>
        /// Fills one row by matching each child control's name; children with other names are left
        /// as the prefab made them. A try_count_new_record of 0 means no record: it shows "-" for
        /// AchieveTime and Time and the outside-group icon.
        /// </summary>
        void SetRankData(SDataBloodMemory bm, dfControl control, BloodMemoryRankData data)
        {
            for (int i = 0, len = control.Controls.Count; i < len; ++i)
            {
                var child = control.Controls[i];
                switch (child.name)
                {
                    case "Name":
                        {
                            var name = child as dfLabel;
                            name.Text = data.character_name;
                            break;
                        }

                    case "Rank":
                        {
                            var rank = child as dfLabel;
                            if (data.rank_no == 0)
                                rank.Text = "-";
                            else
                                rank.Text = data.rank_no.ToString();
                            break;
                        }
                    case "RankIcon":
                        {
                            var icon = child as dfSprite;
                            // Icon tiers for an entry with a record: ranks up to 3 get FirstGroup,
                            // 4 to 30 get SecondGroup, and 31 to 100 get ThirdGroup, so rank 12
                            // gets SecondGroup. Above 100, the prefab's sprite is kept.
                            if (data.try_count_new_record == 0)
                            {
                                icon.SpriteName = "Icon_BloodPact_OutsideGroup";
                            }
                            else
                            {
                                if (data.rank_no <= 100)
                                {
                                    if (data.rank_no <= 30)
                                    {
                                        if (data.rank_no <= 3)
                                        {
                                            icon.SpriteName = "Icon_BloodPact_FirstGroup";
                                        }
                                        else
                                        {
                                            icon.SpriteName = "Icon_BloodPact_SecondGroup";
                                        }
                                    }
                                    else
                                    {
                                        icon.SpriteName = "Icon_BloodPact_ThirdGroup";
                                    }
                                }
                            }
                            break;
                        }

                    case "AchieveTime":
                        {
                            var time = child as dfLabel;
                            if (data.try_count_new_record == 0)
                            {
                                time.Text = "-";
                            }
                            else
                            {
                                // Unboxes date_new_record as a DateTime and shows it in local time
                                // with the default format.
                                time.Text = ((DateTime)data.date_new_record).ToLocalTime().ToString();
                            }

                            break;
                        }

                    case "TryCount":
                        {

                            var time = child as dfLabel;
                            time.Text = data.try_count_new_record.ToString();
                            break;
                        }

                    case "Time":
                        {
                            var time = child as dfLabel;
                            if (data.try_count_new_record == 0)
                            {
                                time.Text = "-";
                            }
                            else
                            {
                                // clear_time is in seconds and is shown as minutes, two-digit
                                // seconds and three-digit milliseconds, so 75.25 becomes 1:15.250.
                                TimeSpan ts = TimeSpan.FromSeconds(data.clear_time);
                                time.Text = ts.Minutes + ":" + String.Format("{0:00}", ts.Seconds) + "." + String.Format("{0:000}", ts.Milliseconds);
                            }
                            break;
                        }
                    case "Icon":
                        {
                            // The Icon child is visible only on the rank 1 row.
                            if (data.rank_no == 1)
                            {
                                child.IsVisible = true;
                            }
                            else
                            {
                                child.IsVisible = false;
                            }
                            break;
                        }
                    case "Info":
                        {
                            // On click, the row's button hands this entry to ViewPlayer, which
                            // reads its character_sn.
                            var dataBinding = child.GetComponent<ButtonDataBinding>();
                            dataBinding.click_binding = ViewPlayer;
                            dataBinding.data = data;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Fills the reward panel with the winner item (amount 1), the three rank-group rewards
        /// from bm and a clear reward of Gold equal to the Warrior quest's Gold value.
        /// </summary>
        void SetReward(SDataBloodMemory bm)
        {
            var questdata = SystemDataMgr.Instance.QuestMgr.Find(bm.Index, (int)CharacterMgr.CharacterClass.Warrior);
            rewardTitle.Text = string.Format(Util.LocalizedNameString("BLOODMEMORYREWARDTITLE"), Util.LocalizedNameString(bm.Index.ToString()));
            SetRewardItem(winnerReward, RewardType.Item, bm.WinnerReward, 1);
            SetRewardItem(rank1Reward, bm.RankGroup1RewardType, bm.RankGroup1RewardIndex, bm.RankGroup1RewardAmount);
            SetRewardItem(rank2Reward, bm.RankGroup2RewardType, bm.RankGroup2RewardIndex, bm.RankGroup2RewardAmount);
            SetRewardItem(rank3Reward, bm.RankGroup3RewardType, bm.RankGroup3RewardIndex, bm.RankGroup3RewardAmount);
            SetRewardItem(clearReward, RewardType.Gold, 0, questdata.Gold);
        }

        /// <summary>
        /// Item rewards look up the item by index and use its icon, its grade colour and its
        /// localized name with a count. Other types ignore index; for example, Gold with amount 500
        /// shows the sprite Icon_Gold and "500 " plus the localized name for key GOLD.
        /// </summary>
        void SetRewardItem(dfControl control, RewardType type, int index, int amount)
        {
            SDataItem data = null;

            if (type == RewardType.Item)
            {
                data = SystemDataMgr.Instance.ItemMgr.Find(index);
            }

            for (int i = 0, len = control.Controls.Count; i < len; ++i)
            {
                var child = control.Controls[i];
                switch (child.name)
                {
                    case "Icon":
                        {
                            var icon = child as dfSprite;
                            if (type == RewardType.Item)
                            {
                                icon.SpriteName = data.IconName;
                            }
                            else
                            {
                                icon.SpriteName = "Icon_" + type.ToString();
                            }
                            break;
                        }
                    case "ItemName":
                        {
                            var name = child as dfLabel;
                            if (type == RewardType.Item)
                            {
                                name.Text = Util.ColorMarkup(Util.GetItemGradeColor(data.Grade)).With(Util.LocalizedNameString(data.Localize)) + " " + Util.LocalizedContentsString("COUNT").With(amount);
                            }
                            else
                            {
                                name.Text = amount + " " + Util.LocalizedNameString(type.ToString().ToUpper());
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Reply to the data request. A bm_index of 0 ends the challenge with a toast, a restored
        /// panel and a close. Otherwise bm_data is resolved, the panel is filled, and then closing
        /// is re-enabled and the section shown.
        /// </summary>
        void OnGetBloodMemoryData<T>(T data)
        {
            if (CampMgr.Instance.CurSection != this)
            {
                return;
            }

            // The reply arrives as a generic T and is cast with as to Res_Bloodmemory.
            var p = data as Res_Bloodmemory;

            if (p.bm_index == 0)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("BLOODMEMORYEND"));
                CloseAll();
                CampMgr.Instance.EnableClose(true);
                CampMgr.Instance.Close();
                return;
            }

            bm_data = SystemDataMgr.Instance.BmMgr.Find(p.bm_index);

            // Passes the player's own try_count, which sets the price shown in SetData.
            SetData(bm_data, p.myrank.try_count);
            SetTopRank(bm_data, p.ranks, p.myrank);
            SetReward(bm_data);
            CampMgr.Instance.EnableClose(true);
            base.ViewSection();
        }

        /// <summary>
        /// Reads the character_sn field by reflection from the bound row data, which SetRankData
        /// sets to a BloodMemoryRankData. The field must hold a long for the unboxing cast to
        /// succeed, and the value is then used to request that character's info.
        /// </summary>
        void ViewPlayer<T>(T data)
        {
            var ranker = data.GetType().GetField("character_sn");
            var character_sn = (long)ranker.GetValue(data);

            WebController.Instance.GetFriendsInfo(character_sn, OnViewPlayer);
        }

        /// <summary>
        /// Passes the returned character data to ViewPlayerInfo, which opens the user information
        /// view for it.
        /// </summary>
        void OnViewPlayer<T>(T data)
        {
            var p = data as Res_GetOtherCharacterData;
            ViewPlayerInfo(p.character_data);
        }

        void ViewPlayerInfo(OtherCharacterData other)
        {
            UserInformation.Instance.Init(other, null);
        }

        /// <summary>
        /// Requests the ranking list for the current bm_index; nothing happens unless this is
        /// CampMgr's current section.
        /// </summary>
        public void ViewRankList()
        {
            if (CampMgr.Instance.CurSection != this)
            {
                return;
            }

            WebController.Instance.GetBloodMemoryRankList(viewer.Task.bm_index, OnGetBloodMemoryRankList);
        }

        /// <summary>
        /// In Rank state with time left, this is the live ranking, laid over the main panel, and
        /// closing returns through OnCloseRankList. Otherwise it is the last ranking: the section
        /// itself is shown, with the next-season label and no refresh label.
        /// </summary>
        void OnGetBloodMemoryRankList<T>(T data)
        {
            if (CampMgr.Instance.CurSection != this)
            {
                return;
            }

            if (viewer.Task.status == (int)ExpeditionMgr.State.Rank && viewer.RemainSec() > 0)
            {
                CampMgr.Instance.SetCloseAction(OnCloseRankList);
                rankTitle.Text = Util.LocalizedNameString("SEASONRANKING");
                nextSeason.IsVisible = false;
                rankRefresh.IsVisible = true;
            }
            else
            {
                CampMgr.Instance.EnableClose(true);
                base.ViewSection();
                rankTitle.Text = Util.LocalizedNameString("LASTRANKING");
                nextSeason.IsVisible = true;
                rankRefresh.IsVisible = false;
            }

            var p = data as Res_BloodmemoryRankList;

            // A bm_index of 0 is handled as in OnGetBloodMemoryData: a toast, a restored panel and
            // a close.
            if (p.bm_index == 0)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("BLOODMEMORYEND"));
                CloseAll();
                CampMgr.Instance.EnableClose(true);
                CampMgr.Instance.Close();
                return;
            }

            bm_data = SystemDataMgr.Instance.BmMgr.Find(p.bm_index);

            // Writes each header's Reward label. Header 0 shows the winner item plus
            // GuildFameRewardGroup1, and header i (1 to 3) shows RankGroup i's reward plus
            // GuildFameRewardGroup i+1. For a non-item reward, the reward index serves as a
            // localized name key.
            for (int i = 0; i < rankGroup.Length; ++i)
            {
                var list = rankGroup[i];
                for (int j = 0; j < list.Controls.Count; ++j)
                {
                    var child = list.Controls[j];
                    if (string.Equals(child.name, "Reward"))
                    {
                        var reward = child as dfLabel;
                        switch (i)
                        {
                            case 0:
                                var winner = SystemDataMgr.Instance.ItemMgr.Find(bm_data.WinnerReward);
                                reward.Text = Util.ColorMarkup(Util.GetItemGradeColor(winner.Grade)).With(Util.LocalizedNameString(winner.Localize)) + " + " + Util.SpriteMarkup("Icon_Guild_Fame_01") + " " + bm_data.GuildFameRewardGroup1;
                                break;

                            case 1:
                                if (bm_data.RankGroup1RewardType == RewardType.Item)
                                {
                                    var group1 = SystemDataMgr.Instance.ItemMgr.Find(bm_data.RankGroup1RewardIndex);
                                    reward.Text = Util.ColorMarkup(Util.GetItemGradeColor(group1.Grade)).With(Util.LocalizedNameString(group1.Localize)) + Util.LocalizedContentsString("COUNT").With(bm_data.RankGroup1RewardAmount) + " + " + Util.SpriteMarkup("Icon_Guild_Fame_01") + " " + bm_data.GuildFameRewardGroup2;
                                }
                                else
                                {
                                    reward.Text = Util.LocalizedNameString(bm_data.RankGroup1RewardIndex.ToString()) + Util.LocalizedContentsString("COUNT").With(bm_data.RankGroup1RewardAmount) + " + " + Util.SpriteMarkup("Icon_Guild_Fame_01") + " " + bm_data.GuildFameRewardGroup2;
                                }
                                break;

                            case 2:
                                if (bm_data.RankGroup2RewardType == RewardType.Item)
                                {
                                    var group2 = SystemDataMgr.Instance.ItemMgr.Find(bm_data.RankGroup2RewardIndex);
                                    reward.Text = Util.ColorMarkup(Util.GetItemGradeColor(group2.Grade)).With(Util.LocalizedNameString(group2.Localize)) + Util.LocalizedContentsString("COUNT").With(bm_data.RankGroup2RewardAmount) + " + " + Util.SpriteMarkup("Icon_Guild_Fame_01") + " " + bm_data.GuildFameRewardGroup3;
                                }
                                else
                                {
                                    reward.Text = Util.LocalizedNameString(bm_data.RankGroup2RewardIndex.ToString()) + Util.LocalizedContentsString("COUNT").With(bm_data.RankGroup2RewardAmount) + " + " + Util.SpriteMarkup("Icon_Guild_Fame_01") + " " + bm_data.GuildFameRewardGroup3;
                                }
                                break;

                            case 3:
                                if (bm_data.RankGroup3RewardType == RewardType.Item)
                                {
                                    var group3 = SystemDataMgr.Instance.ItemMgr.Find(bm_data.RankGroup3RewardIndex);
                                    reward.Text = Util.ColorMarkup(Util.GetItemGradeColor(group3.Grade)).With(Util.LocalizedNameString(group3.Localize)) + Util.LocalizedContentsString("COUNT").With(bm_data.RankGroup3RewardAmount) + " + " + Util.SpriteMarkup("Icon_Guild_Fame_01") + " " + bm_data.GuildFameRewardGroup4;
                                }
                                else
                                {
                                    reward.Text = Util.LocalizedNameString(bm_data.RankGroup3RewardIndex.ToString()) + Util.LocalizedContentsString("COUNT").With(bm_data.RankGroup3RewardAmount) + " + " + Util.SpriteMarkup("Icon_Guild_Fame_01") + " " + bm_data.GuildFameRewardGroup4;
                                }
                                break;
                        }
                    }
                }
            }

            var prefab = ResourcesMgr.LoadResource("UI/Camp/BloodMemoryRankList2") as GameObject;

            // Sorting puts unranked entries last, so the loop can stop at the first rank 0 or rank
            // above 50. For example, ranks 2, 1, 51, 0 produce only two rows.
            p.ranks.Sort(SortByRank);
            var len = p.ranks.Count;
            for (int i = 0; i < len; ++i)
            {
                var rank = p.ranks[i];

                if (rank.rank_no == 0 || rank.rank_no > 50)
                {
                    break;
                }

                var control = rankList.AddPrefab(prefab);
                control.AllowSignalEvents = false;

                // BringToFront in SetRankGroup moves the later headers past the new row. Trace:
                // after rank 1, the order is H0 R1 H1 H2 H3; after rank 2, it is H0 R1 H1 R2 H2
                // H3. Headers 0 to 3 thus come before ranks 1, 2 to 5, 6 to 20 and 21 to 50.
                if (rank.rank_no == 1)
                {
                    SetRankGroup(1);
                }
                else if (rank.rank_no <= 5)
                {
                    SetRankGroup(2);
                }
                else if (rank.rank_no <= 20)
                {
                    SetRankGroup(3);
                }
                else
                {
                    SetRankGroup(4);
                }

                for (int j = 0, length = control.Controls.Count; j < length; ++j)
                {
                    var child = control.Controls[j];
                    switch (child.name)
                    {
                        case "Name":
                            {
                                var name = child as dfLabel;
                                // A ranker with a guild gets the emblem sprite and the bracketed
                                // guild name on the first line and the character name on the
                                // second; a ranker without one gets only the name.
                                name.Text = string.IsNullOrEmpty(rank.guild_name) ?
                                    "[color #E5BD80]" + rank.character_name + "[/color]" :
                                    Util.SpriteMarkup(Util.GetGuildEmblem(rank.guild_emblem)) + "[color #658CFF][" + rank.guild_name + "][/color] " + "\n[color #E5BD80]" +
                                    rank.character_name + "[/color]";
                                break;
                            }

                        case "RankIcon":
                            {
                                var rankIcon = child as dfSprite;
                                // Icon tiers here differ from SetRankData: rank 1 gets FirstGroup,
                                // 2 to 5 get SecondGroup and 6 to 50 get ThirdGroup.
                                if (rank.rank_no == 1)
                                {
                                    rankIcon.SpriteName = "Icon_BloodPact_FirstGroup";
                                }
                                else if (rank.rank_no <= 5)
                                {
                                    rankIcon.SpriteName = "Icon_BloodPact_SecondGroup";
                                }
                                else if (rank.rank_no <= 50)
                                {
                                    rankIcon.SpriteName = "Icon_BloodPact_ThirdGroup";
                                }
                                else
                                {
                                    rankIcon.SpriteName = "Icon_BloodPact_OutsideGroup";
                                }
                                break;
                            }

                        case "Rank":
                            {
                                var r = child as dfLabel;
                                if (rank.rank_no == 0 || rank.rank_no > 100)
                                    r.Text = "-";
                                else
                                    r.Text = rank.rank_no.ToString();
                                break;
                            }

                        case "Info":
                            {
                                var dataBinding = child.GetComponent<ButtonDataBinding>();
                                dataBinding.data = rank;
                                dataBinding.click_binding = ViewRanker;
                                break;
                            }

                        case "TryCount":
                            {
                                var tryCount = child as dfLabel;
                                tryCount.Text = rank.try_count_new_record.ToString();
                                break;
                            }

                        case "Time":
                            {
                                var time = child as dfLabel;
                                // Same minutes:seconds.milliseconds format as in SetRankData; for
                                // example, 75.25 seconds shows 1:15.250.
                                TimeSpan ts = TimeSpan.FromSeconds(rank.clear_time);
                                time.Text = ts.Minutes + ":" + String.Format("{0:00}", ts.Seconds) + "." + String.Format("{0:000}", ts.Milliseconds);
                                break;
                            }
                        case "AchieveTime":
                            {
                                var time = child as dfLabel;
                                time.Text = ((DateTime)rank.date_new_record).ToLocalTime().ToString();
                                break;
                            }
                    }
                }
            }

            CampMgr.Instance.EnableClose(true);
            // Hides the main panel and shows the rank panel; for the live ranking, OnCloseRankList
            // reverses this.
            panel.IsVisible = false;
            rankPanel.IsVisible = true;
        }

        /// <summary>
        /// Brings rankGroup headers from index group to the last one to the front, in order. A
        /// group equal to rankGroup.Length moves nothing, so ranks 21 to 50 stay after the last
        /// header.
        /// </summary>
        void SetRankGroup(int group)
        {
            for (int i = group; i < rankGroup.Length; ++i)
            {
                rankGroup[i].BringToFront();
            }
        }

        /// <summary>
        /// Moves the headers out to rankList's parent before removing all of rankList's children,
        /// then puts them back. This way only the rank rows are removed, and the headers survive
        /// for the next list.
        /// </summary>
        void OnCloseRankList()
        {
            panel.IsVisible = true;
            for (int i = 0; i < rankGroup.Length; ++i)
            {
                rankList.Parent.AddControl(rankGroup[i]);
            }
            Util.AllRemoveChildControl(rankList);

            for (int i = 0; i < rankGroup.Length; ++i)
            {
                rankList.AddControl(rankGroup[i]);
            }

            rankPanel.IsVisible = false;
        }

        /// <summary>
        /// Same reflection lookup as ViewPlayer, bound to rows of the ranking list; the
        /// character_sn field must hold a long.
        /// </summary>
        void ViewRanker<T>(T data)
        {
            var ranker = data.GetType().GetField("character_sn");
            var character_sn = (long)ranker.GetValue(data);

            WebController.Instance.GetFriendsInfo(character_sn, OnViewRanker);
        }

        /// <summary>
        /// Passes the returned character data to VieweRankerInfo, which opens the user information
        /// view for it.
        /// </summary>
        void OnViewRanker<T>(T data)
        {
            var p = data as Res_GetOtherCharacterData;
            VieweRankerInfo(p.character_data);
        }

        void VieweRankerInfo(OtherCharacterData other)
        {
            UserInformation.Instance.Init(other, null);
        }

        /// <summary>
        /// Swaps the main panel for the reward panel and registers CloseReward as the close action
        /// so that closing swaps them back.
        /// </summary>
        public void OpenReward()
        {
            panel.IsVisible = false;
            reward.IsVisible = true;
            CampMgr.Instance.SetCloseAction(CloseReward);
        }

        public void CloseReward()
        {
            panel.IsVisible = true;
            reward.IsVisible = false;
        }

        /// <summary>
        /// Requires player level 50 or more. With season time left, it asks the server to create a
        /// run for quest_data.Index; below level 50, it only shows a toast.
        /// </summary>
        public void CreateBloodMemory()
        {
            if (Player.Instance.Level >= 50)
            {
                if (viewer.RemainSec() > 0)
                {
                    WebController.Instance.CreateBM(quest_data.Index, OnCrateBloodMemory);
                }
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOT_ENOUHG_LEVEL_TO_DO_BLOODMEMORY"));
            }
        }

        /// <summary>
        /// Stores the reply and the Warrior quest for the returned bm_index in GameMgr, then
        /// switches to the game through CampMgr.
        /// </summary>
        void OnCrateBloodMemory<T>(T data)
        {
            var p = data as BMNet.Res_CreateBloodmemory;
            GameMgr.response = data as BMNet.ResponseBase;
            GameMgr.QuestData = SystemDataMgr.Instance.QuestMgr.Find(p.bm_index, (int)CharacterMgr.CharacterClass.Warrior);
            CampMgr.Instance.GoToGame();
        }

        /// <summary>
        /// Stops CheckTime and empties ranks, then empties rankList while keeping the headers, as
        /// OnCloseRankList does. It unloads the boss texture and the "UI/Camp/Back 3" resource, and
        /// clears BmMgr so that LoadBloodMemoryData has to fill it again. Finally it hides all
        /// three panels before calling base.Clear.
        /// </summary>
        protected override void Clear()
        {
            quest_data = null;
            bm_data = null;

            StopAllCoroutines();

            Util.AllRemoveChildControl(ranks);

            for (int i = 0; i < rankGroup.Length; ++i)
            {
                rankList.Parent.AddControl(rankGroup[i]);
            }

            Util.AllRemoveChildControl(rankList);

            for (int i = 0; i < rankGroup.Length; ++i)
            {
                rankList.AddControl(rankGroup[i]);
            }

            ResourcesMgr.UnLoadResource(boss_key);
            ResourcesMgr.UnLoadResource("UI/Camp/Back 3");

            SystemDataMgr.Instance.BmMgr.Clear();

            boss_key = string.Empty;
            reward.IsVisible = false;
            panel.IsVisible = false;
            rankPanel.IsVisible = false;
            base.Clear();
        }

        /// <summary>
        /// Only makes the main panel visible again, before closing when the server reports no
        /// challenge.
        /// </summary>
        void CloseAll()
        {
            panel.IsVisible = true;
        }
    }
}
