/*
 * Shows event achievements as a scrollable list of rows. SetList runs from Init and adds one row
 * prefab to the panel per event achievement. SetData runs from Select and Reset and fills each
 * row's named child controls with the achievement's localized text, progress and reward. Rows are
 * matched to achievements by position, so SetData depends on SetList having run first and on
 * GetAllAchievements returning the same count and order both times. For an achievement in the DONE
 * state, the row's button is bound to the section's GetReward handler with the achievement as its
 * data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ire
{
    public class EventAchievementTabControl : AchievementTabControl
    {
        public EventAchievementTabControl() : base()
        {
        }

        public override void Wake()
        {
            // The section and panel are looked up only while still unset, so references assigned
            // beforehand are kept.
            if(section == null)
            {
                section = UnityEngine.Object.FindObjectOfType<AchievementSection>();
            }

            if(panel == null)
            {
                panel = GetComponent<dfScrollPanel>();
            }
        }

        public override void Init()
        {
            SetList();
        }

        public override void Select()
        {
            // The section is told which tab is active before the rows are refreshed.
            section.SetTabControl(this);
            SetData();
        }

        public override void Unselect() { }

        protected override void SetList()
        {
            AchievementMgr achievementMgr = Player.Instance.AchievementMgr;
            GameObject listPrefab = ResourcesMgr.LoadResource("UI/Camp/EventAchievementList") as GameObject;
            List<Achievement> eventAchievements = null;
            // The number of event achievements decides how many rows are created; SetData later
            // indexes the panel's children with this same count.
            eventAchievements = achievementMgr.GetAllAchievements(BMNet.AchievementType.Event);
            int achievementCount = eventAchievements.Count;
            for(int i = 0; i < achievementCount; i++)
            {
                dfControl achievementControl = panel.AddPrefab(listPrefab);
                // Each row is created with AllowSignalEvents turned off.
                achievementControl.AllowSignalEvents = false;
            }
            listPrefab = null;
        }

        private void SetData()
        {
            AchievementMgr achievementMgr = Player.Instance.AchievementMgr;
            List<Achievement> eventAchievements = achievementMgr.GetAllAchievements(BMNet.AchievementType.Event);
            int achievementCount = eventAchievements.Count;
            int achievementIndex = 0;
            for(int i = 0; i < achievementCount; i++)
            {
                Achievement achievement = eventAchievements[i];
                // The row is taken by position, so achievement i fills the panel's i-th child.
                // This holds only while the panel contains exactly the rows SetList added.
                dfControl achievementControl = panel.Controls[achievementIndex++];
                // The localization key is the achievement's Index followed by "_1". For example,
                // an Index of 1203 gives the key "1203_1".
                SDataLocalize localize = SystemDataMgr.Instance.LocalizeMgr.Find(Util.AppendString(achievement.Index, "_1"));
                int controlCount = achievementControl.Controls.Count;
                for(int j = 0; j < controlCount; j++)
                {
                    dfControl control = achievementControl.Controls[j];
                    // Children are recognized by their GameObject name; children with any other
                    // name are left untouched.
                    switch(control.name)
                    {
                    case "Name":
                        dfLabel name = control as dfLabel;
                        // The localized name is a format string that receives the achievement's
                        // Grade as its first argument.
                        name.Text = string.Format(localize.Name, achievement.Grade);
                        break;
                    case "Contents":
                        dfLabel contents = control as dfLabel;
                        contents.Text = string.Format(localize.Contents, achievement.SubjectCount);
                        break;
                    case "Progress Bar":
                        dfProgressBar progresBar = control as dfProgressBar;
                        progresBar.MinValue = 0f;
                        // The bar runs from 0 to the target count and shows the trimmed count
                        // rather than the raw current count.
                        progresBar.MaxValue = achievement.SubjectCount;
                        progresBar.Value = achievement.GetTrimmedCount();
                        break;
                    case "Progress":
                        dfLabel progress = control as dfLabel;
                        int curCount = achievement.GetCurCount();
                        // While the achievement is in progress, the label turns yellow only when
                        // the count passes the target: 12 of 10 is yellow, 7 of 10 is white.
                        // Otherwise the count is replaced by the target, so a target of 10 reads
                        // "10 / 10".
                        if(achievement.IsInProgress())
                        {
                            if(curCount > achievement.SubjectCount)
                            {
                                progress.Color = Color.yellow;
                            }
                            else
                            {
                                progress.Color = Color.white;
                            }
                        }
                        else
                        {
                            progress.Color = Color.white;
                            curCount = achievement.SubjectCount;
                        }
                        progress.Text = Util.AppendString(curCount, " / ", achievement.SubjectCount);
                        break;
                    case "Reward":
                        dfLabel reward = control as dfLabel;
                        SDataAchievement achievementData = achievement.AchievementData;
                        // The reward text depends on the reward type. ITEM shows the item's name
                        // in its grade colour plus a count. TITLE shows the localized name keyed
                        // by the reward index plus a count. Every other type shows an icon sprite
                        // followed by the amount.
                        switch(achievementData.RewardType)
                        {
                        case BMNet.RewardType.ITEM:
                            SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(achievementData.RewardIndex, false);
                            reward.Text = Util.AppendString(string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)),Util.LocalizedNameString(item.Localize)),' ',string.Format(Util.LocalizedContentsString("COUNT"), achievementData.RewardAmount));
                            break;
                        case BMNet.RewardType.TITLE:
                            reward.Text = Util.AppendString(Util.LocalizedNameString(achievementData.RewardIndex.ToString()), ' ', string.Format(Util.LocalizedContentsString("COUNT"), achievementData.RewardAmount));
                            break;
                        default:
                            // The sprite name is "Icon_" followed by the reward type value.
                            reward.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", achievementData.RewardType)), achievementData.RewardAmount);
                            break;
                        }
                        break;
                    case "Button":
                        dfButton button = control as dfButton;
                        // DONE gives an active button that claims the reward. COMPLETED hides the
                        // button. Every other state shows the same label but disabled.
                        if(achievement.GetState() == BMNet.AchievementState.DONE)
                        {
                            button.Text = Util.LocalizedNameString("GETREWARD");
                            ButtonDataBinding binding = button.GetComponent<ButtonDataBinding>();
                            binding.data = achievement;
                            // The binding carries the achievement as its data together with the
                            // section's GetReward handler.
                            binding.click_binding = section.GetReward<object>;
                            button.IsInteractive = true;
                            button.IsEnabled = true;
                            button.IsVisible = true;
                        }
                        else if(achievement.GetState() == BMNet.AchievementState.COMPLETED)
                        {
                            button.IsVisible = false;
                        }
                        else
                        {
                            button.Text = Util.LocalizedNameString("GETREWARD");
                            button.IsInteractive = true;
                            button.IsEnabled = false;
                            button.IsVisible = true;
                        }
                        break;
                    case "Complete":
                        // The completion marker is switched on only for COMPLETED; for other
                        // states its visibility is not touched here.
                        if(achievement.GetState() == BMNet.AchievementState.COMPLETED)
                        {
                            control.IsVisible = true;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reset refreshes the existing rows in place without adding or removing any.
        /// </summary>
        public override void Reset()
        {
            SetData();
        }
    }
}
