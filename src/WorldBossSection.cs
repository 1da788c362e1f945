/*
 * Runs the world boss screen for the task held by a WorldBossTaskViewer. ViewSection first blocks
 * closing and asks the server for the boss state. OnGetWorldBoss stores the grade, top grade,
 * clear count and free level-down countdown, starts two countdown coroutines and hands off to the
 * base Section. Init fills every panel from system data for the current grade and restores the
 * preset last used for this quest. CreateWorldboss and LevelDown send further requests: their
 * callbacks either save the preset and enter the game, or reset the screen and run Init again for
 * the new grade.
 */
using System.Collections.Generic;
using BMNet;
using UnityEngine;

namespace Ire
{
	public class WorldBossSection : Section
	{
		/// <summary>
		/// Index of the chosen item preset, where -1 stands for the default preset. NextPreset and
		/// PreviousPreset cycle it through -1 and 0 to PresetCount - 1.
		/// </summary>
		int select_slot = -1;
		#region UI
		public dfTextureSprite profile;
		public dfLabel quest_name;
		public dfLabel boss_level;
		public dfProgressBar step;
		public dfLabel need_count;

		public dfLabel levelStr;
		public dfLabel levelReward;
		public dfLabel levelPost;

		public dfPanel questInfo;
		public dfPanel battleInfo;
		public dfScrollPanel items;
		public dfPanel subQuests;

		public dfButton start;
		public dfLabel start_price;
		public dfLabel timer;
		public dfLabel timebonus;

		public dfLabel presetName;
		#endregion

		/// <summary>
		/// Provides the task index used in every lookup and request, and the remaining time-bonus
		/// seconds.
		/// </summary>
		WorldBossTaskViewer viewer;
		SDataWorldBoss boss;
		SDataQuest quest;

		byte boss_grade;
		byte max_grade;
		int clear_count;

		/// <summary>
		/// Gem cost of a paid level-down, computed in Init and shown in the LevelDown confirmation
		/// popup.
		/// </summary>
		int price;
        /// <summary>
        /// Seconds until a level-down becomes free. CheckFreeDown counts it down and LevelDown
        /// reads it.
        /// </summary>
        int free_sec;		

		public WorldBossSection() { }

		public void Init(WorldBossTaskViewer viewer) { this.viewer = viewer; }		

		public override void ViewSection()
		{
			// Closing stays disabled from the server request until the end of Init.
			CampMgr.Instance.EnableClose(false);
			WebController.Instance.GetWorldBoss(viewer.Task.index, OnGetWorldBoss);
		}

		void OnGetWorldBoss<T>(T data)
		{
			var param = data as Res_GetWorldboss;
            boss_grade = param.boss_grade;
            max_grade = param.boss_top_grade;
			clear_count = param.clear_count;
            free_sec = param.remain_free_level_down_sec;

            // Both countdowns start here and are restarted in OnLevelDown after StopAllCoroutines,
            // so only one copy of each runs at a time.
            StartCoroutine(CheckFreeDown());
			StartCoroutine(CheckTimeBonus());

			base.ViewSection();
		}

		protected override void Init()
		{
            // The boss row is looked up by task index and current grade. Its Index, together with
            // the same grade, then selects the quest, and the quest's Boss gives the monster.
            boss = SystemDataMgr.Instance.WorldBossMgr.Find(viewer.Task.index, boss_grade);
			quest = SystemDataMgr.Instance.QuestMgr.Find(boss.Index, boss_grade);
			var monster = SystemDataMgr.Instance.MonsterMgr.Find(quest.Boss);
			
			profile.Texture = ResourcesMgr.LoadResource("UI/Monster/" + monster.Icon) as Texture2D;
			profile.Tooltip = Util.LocalizedTooltipString(monster.Localize.ToString());
			
			var contents = SystemDataMgr.Instance.LocalizeMgr.Find("BOSSLEVEL");			
			boss_level.Text = string.Format(contents.Contents, monster.Level);

            // The progress bar shows clears toward the next grade. For example, with
            // LevelUpClearCount 10 and clear_count 7 it reads 7/10, and need_count reports 10 - 7
            // = 3 remaining.
            step.MinValue = 0;
            step.MaxValue = boss.LevelUpClearCount;
            step.Value = clear_count;

            // A null result for grade + 1 is treated as meaning the current grade is the highest.
            // A null result for max_grade + 1 hides the level-up reward line.
            var next_boss = SystemDataMgr.Instance.WorldBossMgr.Find(viewer.Task.index, boss_grade + 1, true);
			var max_boss = SystemDataMgr.Instance.WorldBossMgr.Find(viewer.Task.index, max_grade + 1, true);
			
			if (next_boss != null)
			{
				need_count.Text = string.Format(contents.Tooltip, boss.LevelUpClearCount - clear_count);
				start.IsEnabled = true;
			}
			else
			{
				need_count.Text = Util.LocalizedContentsString("WORLDBOSSMAXLEVEL");

				// At the top grade, starting is allowed only while clear_count is below 3, with
				// the bar measured out of 3. From 3 clears the bar is set full at clear_count /
				// clear_count and Start is disabled.
				if(clear_count >= 3)
				{
                    step.MaxValue = clear_count;
                    step.Value = clear_count;
					start.IsEnabled = false;
				}				
				else
				{
					step.MaxValue = 3;
					step.Value = clear_count;
					start.IsEnabled = true;
				}
			}
			
			if (max_boss != null)
			{
				var max_quest = SystemDataMgr.Instance.QuestMgr.Find(max_boss.Index, max_boss.BossGrade);
				var max_monster = SystemDataMgr.Instance.MonsterMgr.Find(max_quest.Boss);

				levelStr.Text = string.Format(Util.LocalizedContentsString("WORLDBOSSLEVELUPREWARD"), max_monster.Level);
				// The gem amount comes from the current grade's boss row, while the level shown
				// comes from the monster one grade above max_grade.
				levelReward.Text = Util.SpriteMarkup("Icon_Gem") + " " + boss.LevelUpRewardGem;
				levelStr.IsVisible = true;
				levelReward.IsVisible = true;
				levelPost.IsVisible = true;
			}
			else
			{
				levelStr.IsVisible = false;
				levelReward.IsVisible = false;
				levelPost.IsVisible = false;
			}			

			// The paid level-down price grows by 5 per level the player is above the monster. For
			// example, LevelDownPrice 100 with player level 30 and monster level 25 gives 100 + 5
			// × 5 = 125. At or below the monster's level the price is just LevelDownPrice.
			if (Player.Instance.Level <= monster.Level)
				price = boss.LevelDownPrice;
			else
				price = boss.LevelDownPrice + (Player.Instance.Level - monster.Level) * 5;
			
			start_price.Text = Util.SpriteMarkup("Icon_Bone") + Util.ConvertNumberForm(boss.StartPrice);
            start_price.Color = new Color32(255, 194, 29, 255);

			quest_name.Text = string.Format(
					Util.LocalizedNameString(quest.Index.ToString()),
					Util.LocalizedNameString("QUESTLEVEL" + quest.QuestLevel)
					);

            var dropitem = ResourcesMgr.LoadResource("UI/Camp/DropItem") as GameObject;

            // While the viewer's time bonus has time left, the boss's bonus drops are listed
            // instead of the quest's normal drops. This choice is made only here in Init.
            var drop_items = viewer.RemainSec() <= 0 ? quest.DropItems : boss.BonusDropItems;
            var drop_count = drop_items.Length;

            for (int i = 0; i < drop_count; i++)
            {
                var item = SystemDataMgr.Instance.ItemMgr.Find(drop_items[i], true);
                
                // Listing stops at the first item id that cannot be found, so any ids after it are
                // not shown.
                if (item == null)
                    break;

                var color = Util.GetItemGradeColor(item.Grade);

                var prefab = items.AddPrefab(dropitem);
                prefab.AllowSignalEvents = false;

                var binding = prefab.GetComponent<ButtonDataBinding>();
                binding.data = item;
                // Clicking a drop entry passes its item data to ViewInfo.
                binding.click_binding = ViewInfo;

                var controls = prefab.Controls.Count;

                for (int j = 0; j < controls; j++)
                {
                    var control = prefab.Controls[j];

                    switch (control.name)
                    {
                        case "Icon":
                            var icon = control as dfSprite;
                            icon.SpriteName = item.IconName;
                            break;
                        case "IconBack":
                            var icon_back = control as dfSprite;
                            icon_back.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                            break;
                        case "Name":
                            var name = control as dfLabel;
                            name.Text = Util.LocalizedNameString(item.Localize);
                            name.Color = color;
                            break;
                        case "Grade":
                            var grade = control as dfLabel;
                            grade.Text = Util.GetItemGradeString(item.Grade);
                            grade.Color = color;
                            break;
                        case "Step":
                            if (item.Category == ItemCategory.WEAPON || item.Category == ItemCategory.ARMOR)
                            {
                                control.IsVisible = true;
                                var step = control as dfLabel;
                                step.Text = Util.GetItemGradeStep(item.Step);
                            }
                            else
                                control.IsVisible = false;
                            break;
                    }
                }
            }

            for (int i = 0; i < subQuests.Controls.Count; ++i)
            {
                var control = subQuests.Controls[i];
                switch (control.name)
                {
                    case "SubQuest1":
                        var sub_quest_1 = control as dfLabel;
                        sub_quest_1.Text = Util.LocalizedNameString(quest.SubQuest1.ToString());
                        break;
                    case "SubQuest2":
                        var sub_quest_2 = control as dfLabel;
                        sub_quest_2.Text = Util.LocalizedNameString(quest.SubQuest2.ToString());
                        break;
                    case "SubQuest3":
                        var sub_quest_3 = control as dfLabel;
                        sub_quest_3.Text = Util.LocalizedNameString(quest.SubQuest3.ToString());
                        break;
                    case "Reward1":
                        var reward_1 = control as dfLabel;
                        // A reward label is filled only when the achievement lookup returns at
                        // least one entry. The first entry's RewardAmount is formatted into the
                        // text; otherwise the label is emptied.
                        var achieves_1 = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest1);
                        if (achieves_1 != null && achieves_1.Count > 0)
                            reward_1.Text = string.Format(Util.LocalizedContentsString(quest.SubQuest1.ToString()), Util.ReviseFloatError(achieves_1[0].RewardAmount));
                        else
                            reward_1.Text = string.Empty;
                        break;
                    case "Reward2":
                        var reward_2 = control as dfLabel;
                        var achieves_2 = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest2);
                        if (achieves_2 != null && achieves_2.Count > 0)
                            reward_2.Text = string.Format(Util.LocalizedContentsString(quest.SubQuest2.ToString()), Util.ReviseFloatError(achieves_2[0].RewardAmount));
                        else
                            reward_2.Text = string.Empty;
                        break;
                    case "Reward3":
                        var reward_3 = control as dfLabel;
                        var achieves_3 = SystemDataMgr.Instance.AchievementMgr.Find(quest.SubQuest3);
                        if (achieves_3 != null && achieves_3.Count > 0)
                            reward_3.Text = string.Format(Util.LocalizedContentsString(quest.SubQuest3.ToString()), Util.ReviseFloatError(achieves_3[0].RewardAmount));
                        else
                            reward_3.Text = string.Empty;
                        break;
                }
            }

            // The revision is applied as a fraction of the base value and then floored. For
            // example, EXP 1000 with revision 0.2 shows 1200, and EXP 1005 with revision -0.15
            // gives 854.25, shown as 854.
            var player_revision = Util.GetPlayerLevelRevise(quest.RecommendLevel);

            for (int i = 0; i < questInfo.Controls.Count; ++i)
            {
                var control = questInfo.Controls[i];

                switch (control.name)
                {
                    case "Exp":
                        var exp = control as dfLabel;
                        float revised_exp = quest.EXP;
                        if (player_revision != 0)
                        {
                            revised_exp += revised_exp * player_revision;
                            revised_exp = Mathf.Floor(revised_exp);
                        }
                        exp.Text = Util.ConvertNumberForm(revised_exp);
                        break;
                    case "Gold":
                        var gold = control as dfLabel;
                        float revised_gold = quest.Gold;
                        // For gold, the revision is applied whenever the base gold is non-zero,
                        // rather than only when the revision is non-zero as for EXP.
                        if (revised_gold != 0)
                        {
                            revised_gold += revised_gold * player_revision;
                            revised_gold = Mathf.Floor(revised_gold);
                        }
                        gold.Text = Util.ConvertNumberForm(revised_gold);
                        break;
                    case "LimitTime":
                        var limit = control as dfLabel;
                        limit.Text = Util.ConvertDetailTimeString(quest.LimitTime);
                        break;
                    case "RecommendLv":
                        var reclv = control as dfLabel;
                        var needlv = quest.RecommendLevel;
                        // The recommended level is drawn white when the player meets it and red
                        // otherwise.
                        if (Player.Instance.Level >= needlv)
                            reclv.Color = Color.white;
                        else
                            reclv.Color = new Color32(178, 52, 47, 255);
                        reclv.Text = string.Format(Util.LocalizedContentsString("RECOMMENDLEVEL"), needlv);
                        break;
                    case "GuildFame":
                        var guild = control as dfLabel;
                        guild.Text = Util.ConvertNumberForm(quest.EarnGuildFame);
                        break;
                }
            }

            for (int i = 0; i < battleInfo.Controls.Count; ++i)
            {
                var control = battleInfo.Controls[i];

                switch (control.name)
                {
                    case "RecommendAttack":
                        var att = control as dfLabel;
                        // RecommendAttack needs at least one element. A second name is appended
                        // after a comma only when the array has exactly two elements.
                        att.Text = string.Format(Util.LocalizedContentsString("RECOMMENDATTACK"),
                                                Util.LocalizedNameString(quest.RecommendAttack[0]),
                                                quest.RecommendAttack.Length != 2 ? string.Empty : Util.AppendString(", ", Util.LocalizedNameString(quest.RecommendAttack[1])));
                        break;
                    case "RecommendDefense":
                        var def = control as dfLabel;
                        def.Text = string.Format(Util.LocalizedContentsString("RECOMMENDDEFENSE"),
                                                Util.LocalizedNameString(quest.RecommendDefense[0]),
                                                quest.RecommendDefense.Length != 2 ? string.Empty : Util.AppendString(", ", Util.LocalizedNameString(quest.RecommendDefense[1])));
                        break;
                    case "RecommendLv":
                        var reclv = control as dfLabel;
                        var needlv = quest.RecommendLevel;
                        if (Player.Instance.Level >= needlv)
                            reclv.Color = Color.white;
                        else
                            reclv.Color = new Color32(178, 52, 47, 255);
                        reclv.Text = string.Format(Util.LocalizedContentsString("RECOMMENDLEVEL"), needlv);
                        break;
                }
            }
			
            dropitem = null;
			
            base.Init();

            var presets = new Dictionary<int, int>();

            // Saved presets map quest index to preset slot. If nothing is saved, select_slot keeps
            // its current value.
            if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out presets))
            {
                // TryGetValue sets select_slot to 0 when the quest has no entry, so it is reset to
                // -1 to mean the default preset.
                if(!presets.TryGetValue(quest.Index, out select_slot))
                    select_slot = -1;
            }

            SetPreset();			

			CampMgr.Instance.EnableClose(true);
		}

        public void CreateWorldboss()
        {
            // Checks run in order: not enough Bone for StartPrice, then a full inventory unless in
            // the tutorial. Only when both pass is the create request sent.
            if (Player.Instance.Bone < boss.StartPrice)
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
            else if (!CampMgr.Instance.IsTutorial && Player.Instance.InvenMgr.IsMax)
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
            else
                WebController.Instance.CreateWorldboss(
                        quest.Index,
                        boss_grade,
                        OnCreateWorldboss
                        );
        }

        void OnCreateWorldboss<T>(T data)
        {
            var result = data as Res_CreateWorldboss;
			// The created boss index is stored before the game starts.
			SaveDataMgr.WriteUserData("?tag=LASTWORLDBOSSINDEX", result.boss_index);

            Dictionary<int, int> presets;
            // A preset of -1 means the default preset, so this quest's saved entry is removed. Any
            // other slot is stored or overwritten for the quest, creating the dictionary if none
            // was saved.
            if (Player.Instance.InvenMgr.preset == -1)
            {
                if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out presets))
                {
                    if (presets.ContainsKey(quest.Index))
                        presets.Remove(quest.Index);
                }
                else
                    presets = new Dictionary<int, int>();
            }
            else
            {
                if (SaveDataMgr.LoadUserDictionaryData("?tag=LASTUSEDPRESET", out presets))
                {
                    if (presets.ContainsKey(quest.Index))
                        presets[quest.Index] = Player.Instance.InvenMgr.preset;
                    else
                        presets.Add(quest.Index, Player.Instance.InvenMgr.preset);
                }
                else
                {
                    presets = new Dictionary<int, int>();
                    presets.Add(quest.Index, Player.Instance.InvenMgr.preset);
                }
            }
            SaveDataMgr.WriteUserData("?tag=LASTUSEDPRESET", presets);

            // The saved data is written out before leaving for the game, so the choice is still
            // there the next time Init runs for this quest.
            SaveDataMgr.SaveUserData();

            // Quest and server response are handed to GameMgr before GoToGame is called.
            GameMgr.QuestData = quest;
            GameMgr.response = result;

            CampMgr.Instance.GoToGame();
        }

        #region Level Edit
        public void LevelDown()
        {
            // Grade 1 is the lowest, so level-down is refused there with a toast.
            if (boss_grade > 1)
            {
                // While free_sec is positive the level-down is not free yet. The player must
                // confirm a popup that shows the gem price before the request is sent. At 0 the
                // request goes out directly.
                if (free_sec > 0)
                {
                    var popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmLevelDown);
                    var content = SystemDataMgr.Instance.LocalizeMgr.Find("WORLDBOSSLEVELDOWN");
                    popup.SetData(
                            new string[]{
                                content.Name,
                                content.Contents,
                                Util.AppendString(content.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(price))
                            }
                            );
                }
                else
                    WebController.Instance.WorldBossLevelDown(viewer.Task.index, OnLevelDown);
            }
            else
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("LOWESTLEVEL"));
        }

        void OnConfirmLevelDown(bool is_ok)
        {
            if (is_ok)
                WebController.Instance.WorldBossLevelDown(viewer.Task.index, OnLevelDown);
        }

        /// <summary>
        /// Resets the screen for the new grade. Old drop entries are removed so Init does not add a
        /// second set, and the old monster texture is unloaded by name before Init loads the new
        /// one. Coroutines are stopped before being restarted, so free_sec is not counted down
        /// twice per second.
        /// </summary>
        void OnLevelDown<T>(T data)
        {
            Util.AllRemoveChildControl(items);
            ResourcesMgr.UnLoadResource("UI/Monster/" + profile.Texture.name);
            StopAllCoroutines();

            var result = data as Res_WorldbossLevelDown;
            boss_grade = result.boss_grade;
            clear_count = result.clear_count;
            free_sec = result.remain_free_grade_down_sec;
            
            StartCoroutine(CheckFreeDown());
            StartCoroutine(CheckTimeBonus());
            Init();
        }
        #endregion

        #region Preset
        /// <summary>
        /// Steps forward through the preset slots and wraps back to the default. With PresetCount 3
        /// it goes -1, 0, 1, 2, -1.
        /// </summary>
        public void NextPreset()
        {
            if (select_slot < Player.Instance.InvenMgr.PresetCount - 1)
                ++select_slot;
            else
                select_slot = -1;
            
            SetPreset();
        }

        /// <summary>
        /// Steps backward through the preset slots and wraps to the last one. With PresetCount 3 it
        /// goes -1, 2, 1, 0, -1.
        /// </summary>
        public void PreviousPreset()
        {
            if (select_slot == -1)
                select_slot = Player.Instance.InvenMgr.PresetCount - 1;
            else
                --select_slot;

            SetPreset();
        }

        public void SetPreset()
        {
            // The selected slot is written to InvenMgr first, and ItemPreset is read afterwards. A
            // null preset is shown under the default preset name.
            Player.Instance.InvenMgr.preset = select_slot;

            var preset = Player.Instance.InvenMgr.ItemPreset;

            if (preset == null)
                presetName.Text = Util.LocalizedNameString("DEFAULTPRESET");
            else
                presetName.Text = preset.GetName();
        }
        #endregion

        /// <summary>
        /// Updates the timer text once per second while decrementing free_sec, which LevelDown
        /// reads. For example, starting at 3 it shows 3, 2 and 1 over about three seconds, then
        /// switches to the free level-down text.
        /// </summary>
        System.Collections.IEnumerator CheckFreeDown()
        {
            while(free_sec > 0)
            {
                timer.Text = string.Format(Util.LocalizedContentsString("NOTFREELEVELDOWN"), Util.ConvertDetailCutTimeString(free_sec));
                
                yield return new WaitForSeconds(1f);
                --free_sec;
            }
            timer.Text = Util.LocalizedContentsString("FREELEVELDOWN");
        }

        /// <summary>
        /// Polls the viewer's remaining bonus time every second and hides the label once it reaches
        /// zero. Only the label is hidden here; the drop list built by Init keeps the set it chose.
        /// </summary>
        System.Collections.IEnumerator CheckTimeBonus()
        {
			while (viewer.RemainSec() > 0)
			{
				timebonus.IsVisible = true;
				timebonus.Text = string.Format(Util.LocalizedNameString("TIMEBONUS"), Util.ConvertSimpleTimeString(viewer.RemainSec()));
				yield return new WaitForSeconds(1);                
			}
			timebonus.IsVisible = false;
        }

		protected override void Clear()
		{
            // The preset is put back to the default when leaving, so later screens do not inherit
            // this one's selection.
            Player.Instance.InvenMgr.preset = -1;

            quest = null;

			// The monster texture is unloaded by its current name while profile still holds it.
			ResourcesMgr.UnLoadResource("UI/Monster/" + profile.Texture.name);
			base.Clear();

			Util.AllRemoveChildControl(items);
			// The countdown coroutines are stopped so they cannot keep updating labels after the
			// section closes.
			StopAllCoroutines();

			base.Clear();
        }

        /// <summary>
        /// Click handler for the drop entries built in Init.
        /// </summary>
        public void ViewInfo<T>(T data) { CampMgr.Instance.ItemInformation(data); }
	}
}
