/*
 * Shows the result of a cleared quest from a Res_SuccessQuest: rank, play time, gold, exp and bone
 * totals, three sub-quest labels and a set of hidden reward entries. SetData fills all of this and
 * sets three fields that decide later playback. is_levelup chooses between the level-up effect and
 * showing the item list directly. end_tween is what EndTween runs. auto_retry decides whether a
 * countdown ends by calling OnOK. The public hooks StartReward, EndTween, LevelUp and
 * PlayTweenExpValue then run the animated parts from that state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using BMNet;

namespace Ire
{
	public class QuestSuccess : Popup
	{
		#region UITYLE
		public dfSprite rank;		//	클리어 등급
		public dfLabel time;		//	걸린 시간
		public dfLabel gold;		//	획득 골드
		public dfLabel exp;			//	획득 경험치
		public dfLabel bone;		//	획득 뼈
		public dfProgressBar expValue;
		public dfLabel expPercent;
		public dfTweenFloat	expTween;
		public dfTweenVector3 levelTween;
		public dfLabel level;
		public dfLabel clear;
		public dfPanel reward;
		public dfPanel button;

		public dfButton retry;
		public dfButton next;
		public dfLabel tutorialAlram;

		public dfControl sub;
		public dfPanel items;
		public dfPanel itemList;

		public Coverflow coverflow;

		public dfLabel levelPackage;

		public dfTweenGroup clearTween;
		public dfTweenGroup rewardTween;

		public dfTweenVector3	listTween;
		#endregion
		/// <summary>
		/// Entries built by SetRewardItem, in drop, quest-item, first-clear order; ViewReward
		/// reveals them in this order and recenters the coverflow on each index.
		/// </summary>
		private List<dfControl> rewardItems = new List<dfControl>();
		/// <summary>
		/// Copied from Player.Instance.IsLevelUp in SetData; LevelUp clears it after the effect, so
		/// a later call only refreshes the bar.
		/// </summary>
		private bool is_levelup;
		/// <summary>
		/// ViewList when there was no level-up, null otherwise; on level-up HideLevel opens the
		/// list instead.
		/// </summary>
		private System.Action end_tween;

		/// <summary>
		/// Auto-retry countdown in seconds; AutoRetry decrements before showing it, so the label
		/// reads 9 down to 1 and OnOK runs at 0.
		/// </summary>
		private int remainTime = 10;
		public dfLabel retryTimer;
		/// <summary>
		/// Set in SetData from auto play and the stat-up buff; ViewReward reads it to start
		/// AutoRetry or hide the timer label.
		/// </summary>
		private bool auto_retry;

		/// <summary>
		/// Clears the HUD and plays the clear tween and particle without running the base fade,
		/// which StartFade runs on its own.
		/// </summary>
		protected override void FadeIn()
		{
			if( null != PlayerHUD.Instance )
			{
				PlayerHUD.Instance.ClearHUD();
			}			
			clearTween.Play();
			Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
		}

		public override void SetData<T>(T data)
		{
			GameMgr game = Util.GetGameManager();
			// Any data that is not a Res_SuccessQuest leaves info null, and the next line throws.
			Res_SuccessQuest info = data as Res_SuccessQuest;
			// The sprite name is "Rank_" plus the ClearRankType member name; a value with no
			// member yields a null name and just "Rank_".
			rank.SpriteName = string.Concat("Rank_", System.Enum.GetName(typeof(ClearRankType), info.clear_rank));

			time.Text = Util.ConvertDetailTimeString(game.PlayTime);

			// Each reward line reads "+earned (+bonus)" with both numbers run through
			// ConvertNumberForm.
			gold.Text = Util.AppendString('+',Util.ConvertNumberForm(info.get_gold)," (+",Util.ConvertNumberForm(info.reward_gold),')');
			exp.Text = Util.AppendString('+',Util.ConvertNumberForm(info.get_exp)," (+",Util.ConvertNumberForm(info.reward_exp),')');
			bone.Text = Util.AppendString('+',Util.ConvertNumberForm(info.get_bone)," (+",Util.ConvertNumberForm(info.reward_bone),')');

			//	경험치는 시작할 때 오르지 않는다.
			long prev_exp = Player.Instance.EXP - info.get_exp - info.reward_exp;
			SDataPlayer stat = SystemDataMgr.Instance.PlayerMgr.FindByExp(prev_exp);
			expValue.MinValue = 0f;
			// End_Exp is inclusive, so a bracket of 100..199 gives a bar max of 100.
			expValue.MaxValue = (stat.End_Exp+1L)-stat.Start_Exp;
			// With prev_exp 150 in that bracket, the bar and the tween both start at 50.
			expValue.Value = (prev_exp-stat.Start_Exp);
			expTween.StartValue = (prev_exp-stat.Start_Exp);
			level.Text = Player.Instance.Level.ToString();
			is_levelup = Player.Instance.IsLevelUp;

			if( is_levelup )
			{
				// The package label shows only when shop_index is non-zero.
				levelPackage.IsVisible = info.shop_index != 0;
				// On level-up the tween fills the old bracket completely; LevelUp later rescales
				// the bar to the new level from NormalizedEXP.
				expTween.EndValue = (stat.End_Exp+1L)-stat.Start_Exp;
				end_tween = null;
			}
			else
			{
				levelPackage.IsVisible = false;
				// Without a level-up the tween stops at the current EXP in the same bracket, e.g.
				// EXP 180 in 100..199 ends at 80.
				expTween.EndValue = (Player.Instance.EXP-stat.Start_Exp);
				end_tween = ViewList;
			}

			// The first three children of sub must be dfLabels; each gets one sub-quest name and
			// one colour if that achievement is complete, another if not.
			for(int i=0;i<3;i++)
			{
				dfLabel l = sub.Controls[i] as dfLabel;
				switch( i )
				{
				case 0:
					l.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest1.ToString());
					if( Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest1))
					{
						l.Color = new Color32(0x91,0xcf,0x50,0xff);
					}
					else
					{
						l.Color = new Color32(0xb2,0x33,0x2f,0xff);
					}
					break;
				case 1:
					l.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest2.ToString());
					if( Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest2))
					{
						l.Color = new Color32(0x91,0xcf,0x50,0xff);
					}
					else
					{
						l.Color = new Color32(0xb2,0x33,0x2f,0xff);
					}
					break;
				case 2:
					l.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest3.ToString());
					if( Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest3))
					{
						l.Color = new Color32(0x91,0xcf,0x50,0xff);
					}
					else
					{
						l.Color = new Color32(0xb2,0x33,0x2f,0xff);
					}
					break;
				}				
			}

			// Remaining items go into the inventory here, before any reward entry is built or
			// shown.
			Player.Instance.InvenMgr.AddItems( info.total_remain_items );

			// Loaded once and reused for every entry in the three loops below.
			GameObject itemPrefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
			int count = info.get_items_drop.Count;
			// Drops get neither badge, quest items the ClearBonus badge, and first-clear items the
			// FirstClearBonus badge.
			for(int i=0;i<count;++i)
			{
				SetRewardItem(itemPrefab, info.get_items_drop[i], false, false);
			}

			count = info.get_quest_Items.Count;
			for(int i=0;i<count;++i)
			{
				SetRewardItem(itemPrefab, info.get_quest_Items[i], true, false);
			}

			count = info.get_first_clear_item.Count;
			for(int i=0;i<count;++i)
			{
				SetRewardItem(itemPrefab, info.get_first_clear_item[i], false, true);
			}

			// The coverflow is reset once every entry exists, and the list stays hidden until
			// ViewList.
			coverflow.Reset();
			items.IsVisible = false;
			itemPrefab = null;

			// tutorial_index 0 enables retry and next; any other value disables both, shows the
			// tutorial notice and turns auto-retry off.
			if(0 == info.tutorial_index)
			{
				retry.IsEnabled = true;
				next.IsEnabled = true;

				tutorialAlram.IsVisible = false;
				// Only the first PLAYER_BUFF_STAT_UP buff counts: time left keeps auto-retry on,
				// while an expired one clears eco and auto-retry. With no such buff, auto_retry
				// keeps its previous value.
				if(game.Auto_Play)
				{
					for(var i = 0; i < Player.Instance.Buff.Count; ++ i)
					{
						// 전투물약 상태에 따라 재시작 다르게 처리
						if(Player.Instance.Buff[i].type == (int)SkillType.PLAYER_BUFF_STAT_UP)
						{
							if(Player.Instance.Buff[i].remain_sec > 0)
								auto_retry = true;
							else
							{
								GameMgr.game_data.eco = false;
								auto_retry = false;
							}
							break;
						}
					}
				}
				else
				{
					// Outside auto play an expired stat-up buff still clears eco, but auto-retry
					// is always off.
					for(var i = 0; i < Player.Instance.Buff.Count; ++ i)
					{
						// 전투물약 상태에 따라 재시작 다르게 처리
						if(Player.Instance.Buff[i].type == (int)SkillType.PLAYER_BUFF_STAT_UP)
						{
							if(Player.Instance.Buff[i].remain_sec <= 0)
								GameMgr.game_data.eco = false;
							break;
						}
					}
					auto_retry = false;
				}
			}
			else
			{
				retry.IsEnabled = false;
				next.IsEnabled = false;

				tutorialAlram.IsVisible = true;
				auto_retry = false;
			}
		}

		/// <summary>
		/// Adds one hidden, non-signalling prefab instance to itemList and rewardItems, then fills
		/// its children by name from the item's static data; children with other names stay
		/// untouched.
		/// </summary>
		private void SetRewardItem(GameObject itemPrefab, ItemData item, bool is_bonus, bool is_first)
		{
			dfControl itemControl = itemList.AddPrefab(itemPrefab);
			itemControl.AllowSignalEvents = false;
			itemControl.IsVisible = false;
			rewardItems.Add(itemControl);

			SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(item.item_index,false);
			Color32 color = Util.GetItemGradeColor(itemData.Grade);

			int count = itemControl.Controls.Count;
			for(int i=0;i<count;++i)
			{
				dfControl control = itemControl.Controls[i];
				switch( control.name )
				{
				case "Name":
				{
					dfLabel name = control as dfLabel;
					name.Text = Util.LocalizedNameString(itemData.Localize);
					name.Color = color;
				}
				break;
				case "Count":
				{
					// Only stackable items (MaxCount above 1) show a count such as "x3"; for the
					// rest the label is hidden.
					if( itemData.MaxCount > 1 )
					{
						dfLabel item_count = control as dfLabel;
						item_count.Text = Util.AppendString('x',item.item_count);
					}
					else
					{
						control.IsVisible = false;
					}
				}
				break;
				case "Icon":
				{
					dfSprite icon = control as dfSprite;
					icon.SpriteName = itemData.IconName;
				}
				break;
				case "IconBack":
				{
					dfSprite back = control as dfSprite;
					back.SpriteName = Util.GetItemRarityFrame(itemData.Rarity);
				}
				break;
				case "Grade":
				{
					dfLabel grade = control as dfLabel;
					grade.Text = Util.GetItemGradeString(itemData.Grade);
					grade.Color = color;
				}
				break;
				case "Step":
				{
					// The step label is shown only for armor and weapons.
					if( itemData.Category == ItemCategory.ARMOR || itemData.Category == ItemCategory.WEAPON )
					{
						control.IsVisible = true;
						dfLabel step = control as dfLabel;
						step.Text = Util.GetItemGradeStep(itemData.Step);
					}
					else
					{
						control.IsVisible = false;
					}
				}
				break;
				case "ClearBonus":
				{
					control.IsVisible = is_bonus;
				}
				break;
				case "FirstClearBonus":
				{
					control.IsVisible = is_first;
				}
				break;
				}
			}
		}

		/// <summary>
		/// Hides clear text, rewards and buttons; StartPopup reveals the rewards, and ViewReward
		/// the buttons.
		/// </summary>
		protected override void SetPopupContents()
		{
			clear.IsVisible = false;
			reward.IsVisible = false;
			button.IsVisible = false;
		}

		protected override void StartPopup ()
		{
			reward.IsVisible = true;
			rewardTween.Reset();
			rewardTween.Play();
			Fade = null;
		}

		/// <summary>
		/// Runs the base Popup fade-in, which the FadeIn override does not call.
		/// </summary>
		public void StartFade()
		{
			base.FadeIn();
		}

		public void StartReward()
		{
			StartCoroutine(ViewReward());
		}

		/// <summary>
		/// Reveals one entry every 0.2 seconds with the list locked, so five entries take about a
		/// second. Afterwards it unlocks the list, shows the buttons, and starts AutoRetry or hides
		/// its timer.
		/// </summary>
		IEnumerator ViewReward()
		{
			itemList.IsInteractive = false;
			itemList.AllowSignalEvents = false;

			int count = rewardItems.Count;
			for(int i=0;i<count;++i)
			{
				dfControl control = rewardItems[i];
				control.AllowSignalEvents = false;
				control.IsInteractive = false;
				control.IsVisible = true;
				coverflow.ForceRecenter( i );
				control.SendMessage("Play");

				Util.PlayParticle( "Particle/UI/UI_Mission_Reward_01" , itemList.CachedTransform );

				yield return new WaitForSeconds( 0.2f );
			}
			for(int i=0;i<count;++i)
			{
				dfControl control = rewardItems[i];
				control.IsInteractive = true;
			}
			dfGUIManager.RefreshAll( true );
			itemList.IsInteractive = true;
			itemList.AllowSignalEvents = true;
			button.IsVisible = true;
			panel.IsInteractive = true;

			if(auto_retry)
				StartCoroutine(AutoRetry());
			else
				retryTimer.IsVisible = false;
		}

		public void EndTween()
		{
			if( null != end_tween )
			{
				end_tween();
			}
		}

		/// <summary>
		/// Only a call with is_levelup set plays the effect, hides the rewards and schedules
		/// HideLevel in 2 seconds. Every call puts the bar on a 0..1 scale, e.g. NormalizedEXP
		/// 0.437 shows "43%".
		/// </summary>
		public void LevelUp()
		{
			if( is_levelup )
			{
				is_levelup = false;
				Util.PlayParticle("Particle/UI/UI_Levelup_01");
				reward.IsVisible = false;
				levelTween.Play();
				Invoke("HideLevel",2f);
			}
			float value = Player.Instance.NormalizedEXP;
			expValue.MinValue = 0f;
			expValue.MaxValue = 1f;
			expValue.Value = value;

			expPercent.Text = Util.AppendString(Mathf.FloorToInt(value*100f),'%');

		}

		private void ViewList()
		{
			items.IsVisible = true;
			listTween.Play();
		}

		public void PlayRankParticle()
		{
			Util.PlayParticle("Particle/UI/UI_Mission_Grade_01",rank.CachedTransform);
		}

		/// <summary>
		/// Brings the rewards back, plays levelTween again from Vector3.one to (0,1,0), then opens
		/// the item list that EndTween skipped on level-up.
		/// </summary>
		private void HideLevel()
		{
			reward.IsVisible = true;
			levelTween.StartValue = Vector3.one;
			levelTween.EndValue = new Vector3(0f,1f,0f);
			levelTween.Reset();
			levelTween.Play();
			ViewList();
		}

		public void PlayTweenExpValue()
		{
			// Converts both tween ends to percent of the bar max, e.g. 50 and 80 of 100 count from
			// 50% to 80% in half a second; on level-up the end is 100%.
			StartCoroutine(IncreaseNumber(expPercent,expTween.StartValue/expValue.MaxValue*100f,expTween.EndValue/expValue.MaxValue*100f,0.5f));
		}

		/// <summary>
		/// Each frame adds the gap times frame time over duration, then writes end exactly. If
		/// start is not below end, only end is shown.
		/// </summary>
		IEnumerator IncreaseNumber( dfLabel label, float start, float end, float duration )
		{
			float gap = end-start;
			while( start < end)
			{
				label.Text = Util.AppendString(Mathf.FloorToInt(start),'%');
				yield return new WaitForEndOfFrame();
				start += gap * (Time.deltaTime / duration);
			}
			label.Text = Util.AppendString(Mathf.FloorToInt(end),'%');
		}

		#region EVENT
		/// <summary>
		/// With a full inventory only a toast appears and the popup stays open; coroutines stop
		/// either way, which also ends the reveal or the auto-retry countdown.
		/// </summary>
		public override void OnOK()
		{
			if(Player.Instance.InvenMgr.IsMax)
			{
				PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
			}
			else
			{
				base.OnOK();
			}
			StopAllCoroutines();
		}

		public override void OnCancel()
		{
			StopAllCoroutines();
			base.OnCancel();
		}

		/// <summary>
		/// Only acts for hunting quests. It picks the first hunting, secret-mission or colosseum
		/// quest chained after the current index and level, saves the current act, index and level,
		/// and closes with OK. If no quest matches, it only stops coroutines.
		/// </summary>
		public void NextQuest()
		{
			if( QuestType.HUNTING == GameMgr.game_data.QuestType )
			{
				if( Player.Instance.InvenMgr.IsMax )
				{
					PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
				}
				else
				{
					foreach( SDataQuest quest in SystemDataMgr.Instance.QuestMgr.GetAllQuest() )
					{
						if( (QuestType.HUNTING == quest.QuestType || QuestType.SECRET_MISSION == quest.QuestType || QuestType.COLOSSEUM == quest.QuestType ) && quest.PrevIndex == GameMgr.game_data.Index && quest.PrevLevel == GameMgr.game_data.QuestLevel )
						{
							GameMgr.QuestData = quest;
							SaveDataMgr.WriteUserData<int>("?tag=SELECTACT",GameMgr.game_data.Act);
							SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTINDEX",GameMgr.game_data.Index);
							SaveDataMgr.WriteUserData<int>("?tag=SELECTQUESTLEVEL",GameMgr.game_data.QuestLevel);
							SaveDataMgr.SaveUserData();
							base.OnOK();
							next.IsInteractive = false;
							break;
						}
					}
				}
				StopAllCoroutines();
			}
		}

		/// <summary>
		/// The format string is read once; at zero the label switches text and OnOK runs, after
		/// which the loop ends.
		/// </summary>
		private IEnumerator AutoRetry()
		{
			string format = Util.LocalizedContentsString("AutoRetryTimer");
			while(true)
			{
				remainTime--;
				if(remainTime > 0)
				{
					retryTimer.Text = string.Format(format, remainTime);
				}
				else
				{
					retryTimer.Text = Util.LocalizedNameString("AutoRetryTimer");

					OnOK();
					break;
				}

				yield return new WaitForSeconds(1f);
			}
		}
		#endregion
	}
}
