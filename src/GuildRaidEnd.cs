/*
 * Shows the guild raid boss result. SetData splits the server's total damage into this player's
 * share and the remainder shown as prev, and builds hidden reward cards for total_remain_items.
 * StartReward reveals the cards and then shows the exit label; OK closes the popup the same way as
 * cancel.
 */
namespace Ire {
	using BMNet;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class GuildRaidEnd : Popup {
		public dfLabel clear;
		public dfPanel reward;

		public dfLabel result;
		public dfLabel prev;
		public dfLabel get;
		public dfLabel total;

		public dfLabel exit;

		public dfPanel items;
		public dfPanel itemList;
		public Coverflow coverflow;

		public dfTweenGroup clearTween;
		public dfTweenGroup rewardTween;
		public dfTweenVector3 listTween;

		protected override void FadeIn() {
			if(PlayerHUD.Instance != null) {
				PlayerHUD.Instance.ClearHUD();
			}

			clearTween.Play();
			Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
		}

		public override void SetData<T>(T data) {
			Res_GuildRaidBossFinish res = data as Res_GuildRaidBossFinish;
			GameMgr gm = Util.GetGameManager();
			total.Text = Util.ConvertNumberForm(res.total_damage);
			// The player's share is the recorded damage of the character plus that of each
			// summoned companion.
			float damage = gm.Recorder.GetAttackDamage(WebController.Instance.character_sn);
			for(int i=0;i<gm.Recorder.SummonComapnions.Count;i++) {
				damage += gm.Recorder.GetAttackDamage(gm.Recorder.SummonComapnions[i]);
			}
			// Floored before both labels use it, e.g. 1234.7 becomes 1234, and a total of 50000
			// shows 48766 as prev.
			damage = Mathf.Floor(damage);
			
			get.Text = Util.ConvertNumberForm(damage);
			prev.Text = Util.ConvertNumberForm(res.total_damage - damage);

			GameObject item_prefab = ResourcesMgr.LoadResource("UI/HUD/RewardItem") as GameObject;
			// A null item list builds no cards, but the coverflow is still reset and the list
			// hidden.
			if(res.total_remain_items!=null) {
			int count, i;
			for(count = res.total_remain_items.Count, i = 0; i < count; i++) {
				SetRewardItem(item_prefab, res.total_remain_items[i], false, false);
			}
			}
			coverflow.Reset();
			items.IsVisible = false;
			item_prefab = null;
		}


		/// <summary>
		/// The same name-to-case map as in SetRewardItem below, shared by every instance and built
		/// on first use.
		/// </summary>
		static Dictionary<string, int> clo;
		List<dfControl> rewardItems = new List<dfControl>();

		/// <summary>
		/// Builds one hidden card under itemList and fills its children by name, in the same way as
		/// the dungeon result: stackable count, Upgrade or Enchant step, and the bonus markers from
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
				if(clo == null) { clo = new Dictionary<string, int>(8) { { "Name", 0 }, { "Count", 1 }, { "Icon", 2 }, { "IconBack", 3 }, { "Grade", 4 }, { "Step", 5 }, { "ClearBonus", 6 }, { "FirstClearBonus", 7 } }; }
				int sw;
				if(clo.TryGetValue(control.name, out sw)) switch(sw) {
					case 0:
					(control as dfLabel).Text = Util.LocalizedNameString(d.Localize);
					(control as dfLabel).Color = color;
					break;
					case 1:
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
			exit.IsVisible = false;
		}

		protected override void StartPopup() {
			reward.IsVisible = true;
			rewardTween.Reset();
			rewardTween.Play();

			Fade = null;
		}

		/// <summary>
		/// Runs the base Popup.FadeIn, not this class's override.
		/// </summary>
		public void StartFade() {
			base.FadeIn();
		}

		public void StartReward() {
			StartCoroutine(ViewReward());
		}

		/// <summary>
		/// Reveals one card every 0.2 s with input held off, then enables input and shows the exit
		/// label; no retry follows.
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
			panel.IsInteractive = true;
			exit.IsVisible = true;
		}

		void ViewList() {
			items.IsVisible = true;
			listTween.Play();
		}

		/// <summary>
		/// OK is routed to OnCancel, so both buttons close the popup the same way.
		/// </summary>
		public override void OnOK() {
			OnCancel();
		}
	}
}
