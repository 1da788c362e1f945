/*
 * Shows a plunder reward. SetData picks the icon, the starting amount and a count format by
 * expedition type and builds the result message. IncreaseReward then counts the shown amount from
 * start_value to end_value, and End enables input, shows the message and exit, and binds the event
 * binding.
 */
namespace Ire {
	using BMNet;
	using System.Collections;
	using UnityEngine;
	
	public class PlunderSuccess : Popup {
		public dfTextureSprite icon;
		public dfLabel item;
		public dfLabel message;
		public dfControl exit;

		public dfLabel clear;
		public dfPanel reward;

		public dfEventBinding binding;

		public dfTweenGroup clearTween;
		public dfTweenGroup rewardTween;

		int start_value;
		int end_value;
		string format = string.Empty;

		protected override void FadeIn() {
			if(PlayerHUD.Instance != null) {
				PlayerHUD.Instance.ClearHUD();
			}

			clearTween.Play();
			Util.PlayParticle("Particle/UI/UI_Mission_Clear_01");
		}

		public override void SetData<T>(T data) {
			Res_PlunderSuccess res = data as Res_PlunderSuccess;
			SDataItem item = null;
			SDataExpedition ed = SystemDataMgr.Instance.ExpeditionMgr.Find(res.expedition_index, res.expedition_level);
			// An expedition type other than these three leaves the icon, start_value and format
			// unchanged, with format still empty.
			switch(ed.Type) {
				case ExpeditionType.GOLD:
				icon.Texture = ResourcesMgr.LoadResource("UI/HUD/PlunderIcon/Icon_Gold_01") as Texture2D;
				start_value = Player.Instance.Gold;
				format = Util.AppendString(Util.LocalizedNameString("GOLD"), Util.LocalizedContentsString("COUNT"));
				break;
				case ExpeditionType.BONE:
				icon.Texture = ResourcesMgr.LoadResource("UI/HUD/PlunderIcon/Icon_Bone_01") as Texture2D;
				start_value = Player.Instance.Bone;
				format = Util.AppendString(Util.LocalizedNameString("BONE"), Util.LocalizedContentsString("COUNT"));
				break;
				case ExpeditionType.AMBER:
				item = SystemDataMgr.Instance.ItemMgr.Find(res.get_item.item_index);
				start_value = Player.Instance.InvenMgr.GetOwnItemCount(item.Index);
				icon.Texture = ResourcesMgr.LoadResource("UI/HUD/PlunderIcon/Icon_Amber_01") as Texture2D;
				// For amber the item name is wrapped in its grade colour markup, followed by a
				// space and the COUNT string.
				format = Util.AppendString(string.Format(Util.ColorMarkup(Util.GetItemGradeColor(item.Grade)), Util.LocalizedNameString(item.Localize)), ' ', Util.LocalizedContentsString("COUNT"));
				break;
			}
			// isplunder chooses the name or the contents table for the same key. Both get the
			// defender's name and the expedition's "<Index>_1" name formatted with its grade, e.g.
			// index 12 uses key "12_1".
			if(res.isplunder) {
				message.Text = string.Format(Util.LocalizedNameString("ENDPLUNDERMESSAGE"), res.defender_character_name, string.Format(Util.LocalizedNameString(Util.AppendString(ed.Index, "_1")), ed.Grade));
			} else {
				message.Text = string.Format(Util.LocalizedContentsString("ENDPLUNDERMESSAGE"), res.defender_character_name, string.Format(Util.LocalizedNameString(Util.AppendString(ed.Index, "_1")), ed.Grade));
			}
			
			end_value = res.get_count;
		}

		protected override void SetPopupContents() {
			clear.IsVisible = false;
			reward.IsVisible = false;
		}

		protected override void StartPopup() {
			reward.IsVisible = true;
			rewardTween.Reset();
			rewardTween.Play();
			// The reward particle plays at the icon's position.
			Util.PlayParticle("Particle/UI/UI_Plunder_Reward_01", icon.CachedTransform);

			Fade = null;
		}

		public void StartFade() {
			base.FadeIn();
		}

		public void IncreaseReward() {
			StartCoroutine(IncreaseNumber());
		}

		IEnumerator IncreaseNumber() {
			item.IsVisible = true;
			float duration = 1f;
			// Each frame adds gap * deltaTime, so the count lasts about 1 s, e.g. 1000 to 1500
			// adds about 8.3 per frame at 60 fps. If start_value >= end_value the loop is skipped.
			for(float cur = start_value, gap = end_value - start_value; cur < end_value; cur += gap * (Time.deltaTime / duration)) {
				item.Text = string.Format(format, Mathf.FloorToInt(cur));
				yield return new WaitForEndOfFrame();
			}
			// The final text shows end_value exactly, not a floored intermediate value, before End
			// runs.
			item.Text = string.Format(format, end_value);
			End();
		}

		public void End() {
			panel.IsInteractive = true;
			message.IsVisible = true;
			exit.IsVisible = true;
			binding.Bind();
		}

		/// <summary>
		/// OK is routed to OnCancel, so both close the popup the same way.
		/// </summary>
		public override void OnOK() {
			OnCancel();
		}
	}
}
