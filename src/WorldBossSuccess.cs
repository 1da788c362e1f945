/*
 * Shows the world boss victory popup. SetData fills in the rank, time, gold and exp, the level-up
 * text, sub-quest colors and hidden reward rows. It also decides whether retry is enabled and
 * whether auto retry runs, based on the exp buff, boss data and bone balance. The rest is driven
 * by tween and HUD events through the public hooks. ViewReward reveals the items one by one, then
 * enables input and the buttons, and with auto_retry starts a countdown that calls OnOK.
 * is_levelup and end_tween, both set in SetData, decide whether the exp tween ends in the level-up
 * banner or the item list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
	//! 월드보스 승리 팝업
	public class WorldBossSuccess : Popup
	{
		public dfSprite			rank			= null;
		public dfLabel			time			= null;
		public dfLabel			gold			= null;
		public dfLabel			exp				= null;
		public dfLabel			levelStr		= null;
		public dfLabel			levelReward		= null;
		public dfProgressBar	expValue		= null;
		public dfLabel			expPercent		= null;
		public dfTweenFloat		expTween		= null;
		public dfTweenVector3	levelTween		= null;
		public dfLabel			level			= null;
		public dfLabel			clear			= null;
		public dfPanel			reward			= null;
		public dfPanel			button			= null;
		public dfButton			retry			= null;
		public dfControl		sub				= null;
		public dfPanel			items			= null;
		public dfPanel			itemList		= null;
		public Coverflow		coverflow		= null;
		public dfLabel			levelPackage	= null;

		public dfTweenGroup		clearTween		= null;
		public dfTweenGroup		rewardTween		= null;
		public dfTweenVector3	listTween		= null;
		public dfLabel			retryTimer		= null;
		public dfLabel			retryPrice		= null;

		/// <summary>
		/// Rows created by SetRewardItem stay hidden until ViewReward reveals them in order.
		/// </summary>
		List<dfControl> rewardItems = new List<dfControl>();

		bool	is_levelup;
		/// <summary>
		/// ViewList when there is no level-up; null with a level-up, because HideLevel shows the
		/// list after the banner instead.
		/// </summary>
		Action	end_tween;

		bool	auto_retry;		//! 자동 재원정 여부
		/// <summary>
		/// Decremented before each display, so the text starts at 9 and OnOK fires on the tenth
		/// pass, about 9 s after the countdown starts.
		/// </summary>
		int		remainTime = 10;//! 자동 재원정 남은 시간

		// 강제 팝업 Off
		protected override void FadeIn()
		{
			if (PlayerHUD.Instance != null)
			{
				PlayerHUD.Instance.ClearHUD();	// 기존에 보여지고 있던 기본 팝업들을 꺼 준다.
			}

			clearTween.Play();
			Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
		}

		//! 보스 레이드 승리 팝업 보여준다
		//! @param data 승리 정보
		public override void SetData<T>(T data)
		{
			GameMgr game = Util.GetGameManager();
			Res_SuccessWorldboss result = data as Res_SuccessWorldboss;

			// 랭크
			rank.SpriteName = Util.AppendString("Rank_", Enum.GetName(typeof(ClearRankType), result.clear_rank));

			// 보스 세션 시간
			time.Text = Util.ConvertDetailTimeString(game.PlayTime);

			// 골드
			gold.Text = Util.AppendString(
				'+',
				Util.ConvertNumberForm(result.get_gold),
				" (+",
				Util.ConvertNumberForm(result.reward_gold),
				')');
			// 경험치
			exp.Text = Util.AppendString(
				'+',
				Util.ConvertNumberForm(result.get_exp),
				" (+",
				Util.ConvertNumberForm(result.reward_exp),
				')');

			// 레벨업 처리
			switch ( result.level_up_type )
			{
			case 0: // Nothing happen
				levelStr.Text = string.Empty;
				levelReward.Text = string.Empty;
				break;

			case 1: // Popup level up
				levelStr.Text = string.Format( Util.LocalizedNameString("WORLDBOSSLEVELUP"), Util.LocalizedNameString(result.boss_index.ToString()) );
				levelReward.Text = string.Empty;
				GameMgr.game_data.QuestLevel += 1;
				break;

			case 2: // Popup level up & reward
				SDataWorldBoss worldboss = SystemDataMgr.Instance.WorldBossMgr.Find(result.boss_index, result.boss_level);
				levelStr.Text = string.Format( Util.LocalizedNameString("WORLDBOSSLEVELUP"), Util.LocalizedNameString(result.boss_index.ToString()) );
				levelReward.Text = Util.AppendString( Util.SpriteMarkup("Icon_Gem"), ' ', Util.ConvertNumberForm(worldboss.LevelUpRewardGem) );
				GameMgr.game_data.QuestLevel += 1;
				break;
			}

			// 경험치
			long old_exp = Player.Instance.EXP - result.get_exp - result.reward_exp;
			SDataPlayer player = SystemDataMgr.Instance.PlayerMgr.FindByExp(old_exp);
			expValue.MinValue = 0.0f;
			expValue.MaxValue = (player.End_Exp + 1) - player.Start_Exp;
			expValue.Value = old_exp - player.Start_Exp;
			expTween.StartValue = old_exp - player.Start_Exp;

			// 레벨
			level.Text = Player.Instance.Level.ToString();

			// 레벨업 했을때 처리
			is_levelup = Player.Instance.IsLevelUp;
			// With a level-up the tween runs to a full bar; otherwise it runs to the current exp
			// within the same row.
			if ( is_levelup )
			{
				levelPackage.IsVisible = ( result.shop_index != 0 );
				expTween.EndValue = (player.End_Exp + 1) - player.Start_Exp;
				end_tween = null;
			}
			else
			{
				levelPackage.IsVisible = false;
				expTween.EndValue = Player.Instance.EXP - player.Start_Exp;
				end_tween = ViewList;
			}

			// 서브퀘스트 달성정보
			for ( int i = 0 ; i < 3 ; i++ )
			{
				dfLabel label = sub.Controls[i] as dfLabel;

				switch ( i )
				{
				case 0:
					label.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest1.ToString());
					if ( Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest1) )
					{
						label.Color = new Color32(145, 207, 80, 255);
					}
					else
					{
						label.Color = new Color32(178, 51, 47, 255);
					}
					break;

				case 1:
					label.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest2.ToString());
					if ( Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest2) )
					{
						label.Color = new Color32(145, 207, 80, 255);
					}
					else
					{
						label.Color = new Color32(178, 51, 47, 255);
					}
					break;
				case 2:
					label.Text = Util.LocalizedNameString(GameMgr.game_data.SubQuest3.ToString());
					if ( Player.Instance.AchievementMgr.IsCompleteAchievement(GameMgr.game_data.SubQuest3) )
					{
						label.Color = new Color32(145, 207, 80, 255);
					}
					else
					{
						label.Color = new Color32(178, 51, 47, 255);
					}
					break;
				}
			}

			// 아이템 획득 목록
			Player.Instance.InvenMgr.AddItems( result.total_remain_items );

			// 보상 목록
			GameObject rewardItem = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
			// Dropped items are added first, then quest items flagged as clear bonus.
			int count = result.get_items_drop.Count;
			for ( int i = 0 ; i < count ; i++ )
			{
				SetRewardItem( rewardItem, result.get_items_drop[i], false );
			}
			count = result.get_quest_Items.Count;
			for ( int i = 0 ; i < count ; i++ )
			{
				SetRewardItem( rewardItem, result.get_quest_Items[i], true );
			}

			coverflow.Reset();
			items.IsVisible = false;

			rewardItem = null;

			// 자동 재원정
			retry.IsEnabled = true;
			// In auto play, auto retry runs only if the first AddExp buff still has time left. An
			// expired one turns off eco and auto retry. With no AddExp buff, auto_retry keeps its
			// current value.
			if ( game.Auto_Play )
			{
				// 경험치 Buff가 남아있으면 자동 진행 한다
				count = Player.Instance.Buff.Count;
				for ( int i = 0 ; i < count ; i++ )
				{
					if ( Player.Instance.Buff[i].type == (int)EffectType.AddExp )
					{
						if ( Player.Instance.Buff[i].remain_sec > 0 )
						{
							auto_retry = true;
						}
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
				// Manual play never auto-retries, but an expired AddExp buff still turns eco off.
				count = Player.Instance.Buff.Count;
				for ( int i = 0 ; i < count ; i++ )
				{
					if ( Player.Instance.Buff[i].type == (int)EffectType.AddExp )
					{
						if ( Player.Instance.Buff[i].remain_sec <= 0 )
						{
							GameMgr.game_data.eco = false;
						}
						break;
					}
				}
				auto_retry = false;
			}

			// The cost is looked up for the current index and the possibly raised QuestLevel.
			// Missing boss data, or fewer bones than StartPrice, disables both retry and auto
			// retry.
			SDataWorldBoss worldboss_data = SystemDataMgr.Instance.WorldBossMgr.Find(GameMgr.game_data.Index, GameMgr.game_data.QuestLevel);
			if ( worldboss_data != null )
			{
				retryPrice.Text = Util.AppendString( Util.SpriteMarkup("Icon_Bone"), Util.ConvertNumberForm(worldboss_data.StartPrice) );
				if ( Player.Instance.Bone < worldboss_data.StartPrice )
				{
					auto_retry = false;
					retry.IsEnabled = false;
				}
			}
			else
			{
				retry.IsEnabled = false;
				auto_retry = false;
			}
		}

		//! 보상 아이템 목록에 추가
		//! @param item 추가할 아이템
		void SetRewardItem(GameObject itemPrefab, ItemData item, bool is_bonus)
		{
			// Adds the row under itemList, hidden and with signals off, then fills its children by
			// name. Count shows only for stackable items with MaxCount above 1, Step only for
			// equipment and costume, and ClearBonus only for quest items.
			dfControl inst = itemList.AddPrefab(itemPrefab);
			inst.AllowSignalEvents = false;
			inst.IsVisible = false;
			rewardItems.Add(inst);

			SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);

			Color32 itemColor = Util.GetItemGradeColor(itemData.Grade);

			int count = inst.Controls.Count;
			for ( int index = 0 ; index < count ; ++index )
			{
				dfControl itemInfo = inst.Controls[index];
				switch ( itemInfo.name )
				{
				case "Name":
				{
					dfLabel itemName = itemInfo as dfLabel;
					itemName.Text = Util.LocalizedNameString(itemData.Localize);
					itemName.Color = itemColor;
				}
					break;
				case "Count":
				{
					if ( itemData.MaxCount > 1 )
					{
						dfLabel itemAmount = itemInfo as dfLabel;
						itemAmount.Text = Util.AppendString('x', item.item_count );
					}
					else
					{
						itemInfo.IsVisible = false;
					}
				}
					break;
				case "Icon":
				{
					dfSprite itemIcon = itemInfo as dfSprite;
					itemIcon.SpriteName = itemData.IconName;
				}
					break;
				case "IconBack":
				{
					dfSprite itemIconBack = itemInfo as dfSprite;
					itemIconBack.SpriteName = Util.GetItemRarityFrame(itemData.Rarity);
				}
					break;
				case "Grade":
				{
					dfLabel itemRaity = itemInfo as dfLabel;
					itemRaity.Text = Util.GetItemGradeString(itemData.Grade);
					itemRaity.Color = itemColor;
				}
					break;
				case "Step":
				{
					if ( itemData.Category == ItemCategory.Equipment || itemData.Category == ItemCategory.Costume )
					{
						itemInfo.IsVisible = true;
						dfLabel itemStep = itemInfo as dfLabel;
						itemStep.Text = Util.GetItemGradeStep(itemData.Step);
					}
					else
					{
						itemInfo.IsVisible = false;
					}
				}
					break;
				case "ClearBonus":
				{
					itemInfo.IsVisible = is_bonus;
				}
					break;
				}
			}
		}

		protected override void SetPopupContents()
		{
			// All sections start hidden so the tweens can reveal them in order.
			clear.IsVisible = false;
			reward.IsVisible = false;
			button.IsVisible = false;
		}

		//! 팝업 등장
		protected override void StartPopup()
		{
			reward.IsVisible = true;
			rewardTween.Reset();
			rewardTween.Play();
			Fade = null;
		}

		//! 페이드 시작
		public void StartFade()
		{
			// Runs the base fade that the FadeIn override skips.
			base.FadeIn();
		}

		//! 아이템 보상 연출 시작
		public void StartReward()
		{
			StartCoroutine( ViewReward() );
		}

		IEnumerator ViewReward()
		{
			// 아이템목록 입력 방지
			itemList.IsInteractive = false;
			itemList.AllowSignalEvents = false;
			coverflow.enabled = true;

			// 아이템 보이기
			int count = rewardItems.Count;
			// Each row is shown, the coverflow is recentered on it, "Play" is sent and a particle
			// plays, 0.2 s apart; five items take about 1 s.
			for ( int i = 0 ; i < count ; i++ )
			{
				// 아이템 보이기
				dfControl control = rewardItems[i];
				control.AllowSignalEvents = false;
				control.IsInteractive = false;
				control.IsVisible = true;
				coverflow.ForceRecenter( i );
				control.SendMessage( "Play" );
				Util.PlayParticle( "Particle/UI/UI_Mission_Reward_01", itemList.CachedTransform );
				yield return new WaitForSeconds(0.2f);
			}
			coverflow.time = 0.33f;

			// Input is restored only after every row has been revealed.
			for ( int i = 0 ; i < count ; i++ )
			{
				// 아이템 입력 허용
				dfControl control = rewardItems[i];
				control.IsInteractive = true;
			}

			dfGUIManager.RefreshAll( true );

			// 아이템목록 입력 허용
			itemList.IsInteractive = true;
			itemList.AllowSignalEvents = true;
			button.IsVisible = true;

			// 페이드 완료 이벤트 필요해서.
			panel.IsInteractive = true;

			// 재원정
			if ( auto_retry )
			{
				StartCoroutine( AutoRetry() );
			}
			else
			{
				retryTimer.IsVisible = false;
			}
		}

		//! 아이템 목록 보여준다
		public void EndTween()
		{
			// Called when the exp tween ends; it opens the item list only when no level-up
			// happened.
			if ( end_tween != null )
			{
				end_tween();
			}
		}

		//! Hud Prefab 이벤트가 들어오면 이쪽으로 보낸다
		public void LevelUp()
		{
			// The first call with is_levelup plays the banner, hides the rewards and schedules
			// HideLevel in 2 s. Every call resets the bar to a 0..1 scale, so 0.456 shows "45%".
			if ( is_levelup )
			{
				is_levelup = false;
				Util.PlayParticle( "Particle/UI/UI_Levelup_01" );
				reward.IsVisible = false;
				levelTween.Play();
				Invoke( "HideLevel", 2.0f );
			}

			float exp = Player.Instance.NormalizedEXP;
			expValue.MinValue = 0.0f;
			expValue.MaxValue = 1.0f;
			expValue.Value = exp;
			expPercent.Text = Util.AppendString( Mathf.FloorToInt(exp*100.0f), '%' );
		}

		//! 아이템 목록 보여준다
		void ViewList()
		{
			items.IsVisible = true;
			listTween.Play();
		}

		//! tween play event
		public void PlayRankParticle()
		{
			Util.PlayParticle( "Particle/UI/UI_Mission_Grade_01", rank.CachedTransform );
		}

		//! 레벨업 숨기고 아이템 목록 보여준다
		void HideLevel()
		{
			// Collapses the banner's x and z scale from one to zero, then shows the rewards and
			// the item list.
			reward.IsVisible = true;
			items.IsVisible = true;
			levelTween.StartValue = Vector3.one;
			levelTween.EndValue = new Vector3(0.0f, 1.0f, 0.0f);
			levelTween.Reset();
			levelTween.Play();
			ViewList();
		}

		//! Tween이 끝났네
		public void PlayTweenExpValue()
		{
			// Converts both ends to percent of MaxValue; 500 and 800 of 1000 count from 50 to 80
			// over 0.5 s.
			StartCoroutine
			(
				IncreaseNumber( expPercent,
								expTween.StartValue / expValue.MaxValue * 100.0f,
								expTween.EndValue / expValue.MaxValue * 100.0f,
								0.5f )
			);
		}

		IEnumerator IncreaseNumber(dfLabel label, float start, float end, float duration)
		{
			float gap = end - start;

			// Each frame adds gap times deltaTime over duration, so counting takes about duration
			// seconds. If start is not below end, the loop is skipped and only the final text is
			// set.
			while ( start < end )
			{
				label.Text = Util.AppendString( Mathf.FloorToInt(start), '%' );
				yield return new WaitForEndOfFrame();
				start += gap * (Time.deltaTime / duration);
			}

			label.Text = Util.AppendString( Mathf.FloorToInt(end), '%' );
		}

		public override void OnOK()
		{
			// A full inventory keeps the popup open with a toast. Coroutines stop either way,
			// which also ends the auto retry countdown.
			if ( Player.Instance.InvenMgr.IsMax )
			{
				PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
			}
			else
			{
				base.OnOK();
			}
			StopAllCoroutines();
		}

		public override void CancelPopup()
		{
			// Coroutines stop before the popup closes, so the countdown cannot call OnOK
			// afterwards.
			StopAllCoroutines();
			base.CancelPopup();
		}

		//! 팝업 등장후 10초 뒤 자동 재원정 실시
		IEnumerator AutoRetry()
		{
			string format = Util.LocalizedContentsString("AutoRetryTimer");
			// Ticks once per second until remainTime reaches 0, then calls OnOK and exits.
			while ( true )
			{
				--remainTime;
				if ( remainTime > 0 )
				{ 
					retryTimer.Text = string.Format( format, remainTime );
				}
				else
				{
					retryTimer.Text = Util.LocalizedNameString("AutoRetryTimer");
					OnOK();
					break;
				}
				yield return new WaitForSeconds(1);
			}
		}
	}
}
