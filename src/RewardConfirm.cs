/*
 * Shows reward items as cards in a coverflow list and reveals them one at a time before the player
 * may close the window. Init registers Close as the camp Escape handler and builds one hidden card
 * per reward with a positive count through SetControl. It then starts the ViewReward coroutine,
 * stores the callback, and unbinds the event binding. ViewReward un-hides and animates each card,
 * then restores interaction and rebinds once the last card is shown. Close clears the Escape
 * handler, calls the callback once, removes the cards and hides the panel.
 */
using BMNet;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
	public class RewardConfirm : MonoBehaviour
	{
		public dfPanel panel = null;
		public dfPanel list = null;
		public Coverflow coverflow = null;
		public dfEventBinding binding = null;

		public dfLabel message = null;

		private System.Action receiver = null;

		public void Init(InventoryData reward, System.Action receiver = null)
		{
			// With a zero or negative count this overload does nothing, so the panel stays hidden
			// and no Escape handler is set.
			if (reward.item_count > 0)
			{
				CampMgr.Instance.Escape = Close;

				SetControl(reward);

				coverflow.Reset();

				StartReward(); //reward flow

				this.receiver = receiver;

				// The binding stays off until ViewReward reaches its end and calls Bind, which
				// keeps it inactive while the cards are still appearing.
				binding.Unbind();
			}
		}

		/// <summary>
		/// Unlike the single-item overload, this one runs the whole flow even when every count is
		/// zero; only those cards are skipped.
		/// </summary>
		public void Init(List<InventoryData> rewards, System.Action receiver)
		{
			CampMgr.Instance.Escape = Close;

			for (int i = 0, size = rewards.Count; i < size; i++)
			{
				var reward = rewards[i];
				if (reward.item_count > 0)
				{
					SetControl(reward);
				}
			}

			coverflow.Reset();

			StartReward(); //reward flow

			this.receiver = receiver;

			binding.Unbind();
		}

		private void SetControl(InventoryData reward)
		{
			var _prefab = ResourcesMgr.LoadResource("UI/Camp/RewardItem") as GameObject;

			panel.IsVisible = true;
			// Each card is added hidden and without signal events, so it can only appear through
			// ViewReward.
			var _control = list.AddPrefab(_prefab);
			_control.AllowSignalEvents = false;
			_control.IsVisible = false;

			var _data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index);
			var _gradeColor = Util.GetItemGradeColor(_data.Grade);

			for (int i = 0, size = _control.Controls.Count; i < size; i++)
			{
				var _child = _control.Controls[i];
				var _child_name = _child.name;

				switch (_child_name)
				{
					case "Name": { var _label = _child as dfLabel; _label.Text = Util.LocalizedNameString(_data.Localize); _label.Color = _gradeColor; } break;
					case "Count":
						// The count label appears only for stackable items (MaxCount above 1).
						if (_data.MaxCount > 1)
						{
							var _label = _child as dfLabel;
							_label.IsVisible = true;
							_label.Text = Util.AppendString('x', reward.item_count);
						}
						else _child.IsVisible = false;
						break;
					case "Icon": { var _sprite = _child as dfSprite; _sprite.SpriteName = _data.IconName; } break;
					case "IconBack": { var _sprite = _child as dfSprite; _sprite.SpriteName = Util.GetItemRarityFrame(_data.Rarity); } break;
					case "Grade": { var _label = _child as dfLabel; _label.Text = Util.GetItemGradeString(_data.Grade, reward.transcendence_level); _label.Color = _gradeColor; } break;
					case "Step":
						// The step label appears only for NORMAL and CHARACTER items and is hidden
						// for every other category.
						if ((_data.Category == ItemCategory.NORMAL) || (_data.Category == ItemCategory.CHARACTER))
						{
							_child.IsVisible = true;

							var _label = _child as dfLabel;
							_label.Text = Util.GetItemGradeStep(_data.Step);
						}
						else _child.IsVisible = false;
						break;
				}
			}
		}

		private void StartReward()
		{
			StartCoroutine(ViewReward());
		}

		private IEnumerator ViewReward()
		{
			message.IsVisible = false;

			list.IsInteractive = false;
			list.AllowSignalEvents = false;
			// The reveal waits 0.3 s before the first card and 0.2 s after each card. With three
			// cards, for example, interaction returns after about 0.9 s.
			yield return new WaitForSeconds(0.3f);

			// The count is read once, after all cards were added by Init.
			var count = list.Controls.Count;
			for (int i = 0; i < count; i++)
			{
				var _control = list.Controls[i];
				_control.IsInteractive = false;
				_control.AllowSignalEvents = false;

				_control.IsVisible = true;
				coverflow.ForceRecenter(i);

				_control.SendMessage("Play");
				// The particle is attached to the card's first child, so the card prefab needs at
				// least one child control.
				Util.PlayParticle("Particle/UI/UI_Reinforce_01", _control.Controls[0].CachedTransform);

				yield return new WaitForSeconds(0.2f);
			}

			coverflow.Reset();
			// After the sequence, the coverflow rests on the last card.
			coverflow.ForceRecenter(count - 1);
			for (int i = 0; i < count; i++)
			{
				var _control = list.Controls[i];
				_control.IsInteractive = true;
			}

			dfGUIManager.RefreshAll(true);
			list.IsInteractive = true;
			list.AllowSignalEvents = true;

			message.IsVisible = true;

			binding.Bind();
		}

		public void Close()
		{
			CampMgr.Instance.Escape = null;

			if (receiver != null)
			{
				receiver();
				// The callback is cleared after it runs, so a repeated Close does not fire it a
				// second time.
				receiver = null;
			}

			Clear();

			panel.IsVisible = false;
		}

		public void Clear()
		{
			// Removing every card leaves the list empty for the next Init.
			Util.AllRemoveChildControl(list);
		}
	}
}
