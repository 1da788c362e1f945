/*
 * Shows the dungeon clear result. SetData fills the rank, gold and experience from a
 * Res_SuccessDungeon, adds the dropped items to the inventory and builds one hidden reward card
 * for each drop. It also decides whether retry is enabled and whether an automatic retry countdown
 * will run. The public methods StartFade, StartReward, EndTween, LevelUp, PlayTweenExpValue and
 * PlayRankParticle each advance one step of the sequence, reading the is_levelup, end_tween,
 * auto_retry and rewardItems state that SetData prepared. ViewReward reveals the cards and, when
 * auto_retry is set, starts AutoRetry, which calls OnOK when its count runs out.
 */
namespace Ire {
	using BMNet;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class DungeonSuccess : Popup {
		/// <summary>
		/// Copied from Player.IsLevelUp in SetData; the first LevelUp call consumes it and resets
		/// it to false, so a later call goes to ViewList.
		/// </summary>
		bool is_levelup;
		int remainTime = 10; // 자동 재입장 카운트다운
		/// <summary>
		/// Run by EndTween: ViewList when there is no level-up, and null on a level-up so the item
		/// list waits for HideLevel instead.
		/// </summary>
		System.Action end_tween;
		/// <summary>
		/// Set only when auto play is on, an ECO buff has seconds left and at least one item 97400
		/// is owned; ViewReward reads it to start AutoRetry.
		/// </summary>
		bool auto_retry;

		public dfSprite rank;

		public dfLabel gold;
		public dfLabel exp;
		public dfProgressBar expValue;
		public dfLabel expPercent;
		public dfTweenFloat expTween;
		public dfTweenVector3 levelTween;
		public dfLabel level;

		public dfLabel clear;
		public dfPanel reward;
		public dfPanel button;
		public dfButton retry;

		public dfPanel items;
		public dfPanel itemList;
		public Coverflow coverflow;
		public dfLabel levelPackage;

		public dfTweenGroup clearTween;
		public dfTweenGroup rewardTween;
		public dfTweenVector3 listTween;

		public dfLabel retryTimer;
		public dfLabel retryPrice;

		/// <summary>
		/// Shared by every instance and built on first use; it maps the names of the card's child
		/// controls to the switch cases in SetRewardItem, and children with other names are left
		/// untouched.
		/// </summary>
		static Dictionary<string, int> cln;
		List<dfControl> rewardItems = new List<dfControl>();

		protected override void FadeIn() {
			if(PlayerHUD.Instance != null) {
				PlayerHUD.Instance.ClearHUD();
			}

			clearTween.Play();
			Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
		}

		public override void SetData<T>(T data) {
			GameMgr gm = Util.GetGameManager();

			// Data of any other type becomes null here, and the next line then throws.
			Res_SuccessDungeon res = data as Res_SuccessDungeon;
			// The sprite name is "Rank_" followed by the enum member name of clear_rank.
			rank.SpriteName = Util.AppendString("Rank_", Enum.GetName(typeof(ClearRankType), res.clear_rank));

			gold.Text = Util.AppendString('+', Util.ConvertNumberForm(res.get_gold), " (+", Util.ConvertNumberForm(res.reward_gold), ')');

			exp.Text = Util.AppendString('+', Util.ConvertNumberForm(res.get_exp), " (+", Util.ConvertNumberForm(res.reward_exp), ')');
			// Player EXP already includes this run's gain, so removing both parts gives the
			// pre-dungeon value, e.g. 5000 - 300 - 200 = 4500.
			long prev_exp = Player.Instance.EXP - res.get_exp - res.reward_exp;
			SDataPlayer pd = SystemDataMgr.Instance.PlayerMgr.FindByExp(prev_exp);
			expValue.MinValue = 0;
			// The +1 treats End_Exp as the last value of the level: a level spanning 4000..5999
			// gives MaxValue 2000, and prev 4500 gives Value 500.
			expValue.MaxValue = pd.End_Exp + 1 - pd.Start_Exp;
			expValue.Value = prev_exp - pd.Start_Exp;
			expTween.StartValue = prev_exp - pd.Start_Exp;

			level.Text = Player.Instance.Level.ToString();
			is_levelup = Player.Instance.IsLevelUp;
			// On a level-up the bar tweens to full for the old level; otherwise it tweens to the
			// new EXP within the same level, e.g. 5000 - 4000 = 1000 of 2000.
			if(is_levelup) {
				expTween.EndValue = pd.End_Exp + 1 - pd.Start_Exp;
				end_tween = null;
			} else {
				levelPackage.IsVisible = false;
				expTween.EndValue = Player.Instance.EXP - pd.Start_Exp;
				end_tween = ViewList;
			}

			Player.Instance.InvenMgr.AddItems(res.get_items_drop);
			GameObject item_prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
			int count, i;
			// Every drop gets a hidden card with both bonus markers off; ViewReward reveals the
			// cards later.
			for(count = res.get_items_drop.Count, i = 0; i < count; i++) {
				SetRewardItem(item_prefab, res.get_items_drop[i], false, false);
			}
			coverflow.Reset();
			items.IsVisible = false;
			item_prefab = null;

			retry.IsEnabled = true;
			// The first ECO buff found decides: with time left auto retry is on, and once expired
			// it is off and game_data.eco is cleared. If there is no ECO buff, auto_retry keeps
			// its current value.
			if(gm.Auto_Play) {
				for(int i2=0;i2<Player.Instance.Buff.Count;i2++) {
					if(Player.Instance.Buff[i2].type == (int)BonusBuffType.ECO)
					{
						if(Player.Instance.Buff[i2].remain_sec>0) {
							auto_retry = true;
						} else {
							GameMgr.game_data.eco = false;
							auto_retry = false;
						}
						break;
					}
				}
			} else {
				// Manual play never auto-retries, but an expired ECO buff still clears
				// game_data.eco.
				for(int i2=0;i2<Player.Instance.Buff.Count;i2++) {
					if(Player.Instance.Buff[i2].type == (int)BonusBuffType.ECO)
					{
						if(Player.Instance.Buff[i2].remain_sec <=0) {
							GameMgr.game_data.eco = false;
						}
						break;
					}
				}
				auto_retry = false;
			}
			// The retry price label shows this item's icon and the amount 1.
			SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(97400);
			retryPrice.Text = Util.AppendString(Util.SpriteMarkup(item.IconName), 1);
			// Owning none of item 97400 turns off both manual and automatic retry, overriding the
			// buff check above.
			if(Player.Instance.InvenMgr.GetOwnItemCount(item.Index) < 1) {
				auto_retry = false;
				retry.IsEnabled = false;
			}
		}

		/// <summary>
		/// Adds one card under itemList, hidden and with signals off, and fills its children by
		/// name: name and grade in the grade colour, the count only for stackable items, icon and
		/// rarity frame, the step only for Upgrade or Enchant items, and the two bonus markers from
		/// the flags.
		/// </summary>
		void SetRewardItem(GameObject itemPrefab, InventoryData item, bool is_bonus, bool is_first) {
			dfControl rwd = itemList.AddPrefab(itemPrefab);
			rwd.AllowSignalEvents = false;
			rwd.IsVisible = false;
			rewardItems.Add(rwd);

			SDataItem d = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
			Color32 color = Util.GetItemGradeColor(d.Grade);

			int icount = rwd.Controls.Count, idx = 0;
			while(idx < icount) {
				dfControl control = rwd.Controls[idx];
				if(cln == null) { cln = new Dictionary<string, int>(8) { { "Name", 0 }, { "Count", 1 }, { "Icon", 2 }, { "IconBack", 3 }, { "Grade", 4 }, { "Step", 5 }, { "ClearBonus", 6 }, { "FirstClearBonus", 7 } }; }
				int sw;
				if(cln.TryGetValue(control.name, out sw)) switch(sw) {
					case 0:
					(control as dfLabel).Text = Util.LocalizedNameString(d.Localize);
					(control as dfLabel).Color = color;
					break;
					case 1:
					// Stackable items show e.g. "x3"; items with MaxCount of 1 hide the count.
					if(d.MaxCount > 1) {
						(control as dfLabel).Text = Util.AppendString('x', item.get_item_count);
					} else {
						control.IsVisible = false;
					}
					break;
					case 2:
					(control as dfSprite).SpriteName = d.IconName;
					break;
					case 3:
					(control as dfSprite).SpriteName = Util.GetItemRarityFrame(d.Rarity);
					break;
					case 4:
					(control as dfLabel).Text = Util.GetItemGradeString(d.Grade);
					(control as dfLabel).Color = color;
					break;
					case 5:
					if(d.Category == ItemCategory.Upgrade || d.Category == ItemCategory.Enchant) {
						control.IsVisible = true;
						(control as dfLabel).Text = Util.GetItemGradeStep(d.Step);
					} else {
						control.IsVisible = false;
					}
					break;
					case 6:
					control.IsVisible = is_bonus;
					break;
					case 7:
					control.IsVisible = is_first;
					break;
				}
				idx++;
			}
		}

		protected override void SetPopupContents() {
			clear.IsVisible = false;
			reward.IsVisible = false;
			button.IsVisible = false;
		}

		protected override void StartPopup() {
			reward.IsVisible = true;
			rewardTween.Reset();
			rewardTween.Play();

			Fade = null;
		}
		
		/// <summary>
		/// Runs the base Popup.FadeIn, not this class's override that clears the HUD and plays the
		/// clear tween.
		/// </summary>
		public void StartFade() {
			base.FadeIn();
		}

		public void StartReward() {
			StartCoroutine(ViewReward());
		}
		
		/// <summary>
		/// Keeps the list and cards non-interactive while they appear, showing, centring and
		/// playing one card every 0.2 s, so 5 cards take about 1 s. Afterwards the cards and list
		/// take input again and the buttons appear.
		/// </summary>
		IEnumerator ViewReward() {
			itemList.IsInteractive = false;
			itemList.AllowSignalEvents = false;
			int count = rewardItems.Count;
			for(int i = 0; i < count; i++) {
				dfControl control = rewardItems[i];
				control.AllowSignalEvents = false;
				control.IsInteractive = false;
				control.IsVisible = true;
				coverflow.ForceRecenter(i);
				control.SendMessage("Play");
				Util.PlayParticle("Particle/UI/UI_Mission_Reward_01", itemList.CachedTransform);
				yield return new WaitForSeconds(0.2f);
			}
			for(int i = 0; i < count; i++) {
				dfControl control = rewardItems[i];
				control.IsInteractive = true;
			}
			dfGUIManager.RefreshAll(true);
			itemList.IsInteractive = true;
			itemList.AllowSignalEvents = true;
			button.IsVisible = true;
			panel.IsInteractive = true;
			// Without auto retry the countdown label is hidden, so only the manual button remains.
			if(auto_retry) {
				StartCoroutine(AutoRetry());
			} else {
				retryTimer.IsVisible = false;
			}
		}
		
		public void EndTween() {
			if(end_tween != null) {
				end_tween();
			}
		}

		/// <summary>
		/// The first call after a level-up plays the level effect, hides the reward panel and shows
		/// it again through HideLevel 2 s later; otherwise it goes straight to the list. In both
		/// cases the bar switches to a 0..1 scale, e.g. NormalizedEXP 0.456 shows "45%".
		/// </summary>
		public void LevelUp() {
			if(is_levelup) {
				is_levelup = false;
				Util.PlayParticle("Particle/UI/UI_Levelup_01");
				reward.IsVisible = false;
				levelTween.Play();
				Invoke("HideLevel", 2f);
			} else {
				ViewList();
			}
			float cur_exp = Player.Instance.NormalizedEXP;
			expValue.MinValue = 0;
			expValue.MaxValue = 1f;
			expValue.Value = cur_exp;
			expPercent.Text = Util.AppendString(Mathf.FloorToInt(cur_exp * 100f), '%');
		}
		
		void ViewList() {
			items.IsVisible = true;
			listTween.Play();
		}

		public void PlayRankParticle() {
			Util.PlayParticle("Particle/UI/UI_Mission_Grade_01", rank.CachedTransform);
		}

		/// <summary>
		/// Called by name from LevelUp; it gives levelTween new end points and resets it before
		/// replaying, then shows the item list.
		/// </summary>
		void HideLevel() {
			reward.IsVisible = true;
			levelTween.StartValue = Vector3.one;
			levelTween.EndValue = new Vector3(0f, 1f, 0f);
			levelTween.Reset();
			levelTween.Play();
			ViewList();
		}

		/// <summary>
		/// Converts the tween end points to percentages of the bar maximum, e.g. 500/2000 to
		/// 1000/2000 counts 25 to 50 over 0.5 s. It has to run before LevelUp changes MaxValue to
		/// 1.
		/// </summary>
		public void PlayTweenExpValue() {
			StartCoroutine(IncreaseNumber(expPercent, expTween.StartValue / expValue.MaxValue * 100, expTween.EndValue / expValue.MaxValue * 100, 0.5f));
		}

		/// <summary>
		/// Each frame adds gap * deltaTime / duration, so the count takes about duration seconds at
		/// any frame rate, e.g. 25 to 50 over 0.5 s adds about 0.83 per frame at 60 fps. When start
		/// &gt;= end the loop is skipped, and floor(end) is always written last.
		/// </summary>
		IEnumerator IncreaseNumber(dfLabel label, float start, float end, float duration) {
			float gap = end - start;
			while(start < end) {
				label.Text = Util.AppendString(Mathf.FloorToInt(start), '%');
				yield return new WaitForEndOfFrame();
				start += gap * (Time.deltaTime / duration);
			}
			label.Text = Util.AppendString(Mathf.FloorToInt(end), '%');
		}

		/// <summary>
		/// With a full inventory a toast is shown and the popup stays open. Coroutines stop in
		/// either case, which also ends the AutoRetry loop that calls this method.
		/// </summary>
		public override void OnOK() {
			if(Player.Instance.InvenMgr.IsMax) {
				PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("EXCESS_INVENTORY_SLOT_MAXCOUNT"));
			} else {
				base.OnOK();
			}
			base.StopAllCoroutines();
		}

		public override void OnCancel() {
			base.StopAllCoroutines();
			base.OnCancel();
		}

		/// <summary>
		/// remainTime is decremented before it is shown, so starting from 10 the label shows 9 down
		/// to 1 at one-second steps. On the next tick it shows the plain name string and calls
		/// OnOK.
		/// </summary>
		IEnumerator AutoRetry() {
			string format = Util.LocalizedContentsString("AutoRetryTimer");
			while(true) {
				remainTime--;
				if(remainTime > 0) {
					retryTimer.Text = string.Format(format, remainTime);
				} else {
					retryTimer.Text = Util.LocalizedNameString("AutoRetryTimer");
					OnOK();
					break;
				}
				yield return new WaitForSeconds(1f);
			}
		}
	}
}
