/*
 * Shows the item received from a box in a confirmation panel. Init sets the title, stores a
 * callback, fills the item slot's child controls from the item table, shows the panel with a
 * particle, and hooks the camp's back key to Close. Close hides the panel, clears that hook and
 * runs the stored callback once.
 */
using UnityEngine;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 상자를 열어(감정해) 얻은 아이템을 보여주는 확인 창
	/// </summary>
	public class AppraiseRewardConfirm : MonoBehaviour
	{
		public dfPanel panel;
		public dfLabel title;
		public dfControl item;		// Name, Count, Icon, IconBack, Grade 를 가진 아이템 칸

		private System.Action receiver;

		public void Init(string title, Res_GetIteminBox reward, System.Action receiver)
		{
			// Pointing the camp's back-key action at Close lets the hardware back key dismiss this
			// window; Close sets it back to null.
			CampMgr.Instance.Escape = Close;

			this.title.Text = title;
			this.receiver = receiver;

			SetControl(reward.get_item);

			panel.IsVisible = true;
			panel.BringToFront();

			Util.PlayParticle("Particle/UI/UI_Reinforce_01", item.transform);
		}

		private void SetControl(InventoryData reward)
		{
			SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(reward.item_index);
			Color32 grade_color = Util.GetItemGradeColor(data.Grade);

			// Children are matched by GameObject name. Any child whose name is not one of the five
			// cases below is left as it was.
			for (int i = 0, size = item.Controls.Count; i < size; i++)
			{
				dfControl child = item.Controls[i];
				switch (child.name)
				{
					case "Name":
						{
							dfLabel label = child as dfLabel;
							label.Text = Util.LocalizedNameString(data.Localize);
							label.Color = grade_color;
						}
						break;
					case "Count":
						// The count is shown only for stackable items. For example, an item with
						// MaxCount 1 hides the label even when item_count is 5.
						if (data.MaxCount > 1)
						{
							dfLabel label = child as dfLabel;
							label.IsVisible = true;
							label.Text = Util.AppendString('x', reward.item_count);
						}
						else
						{
							child.IsVisible = false;
						}
						break;
					case "Icon":
						(child as dfSprite).SpriteName = data.IconName;
						break;
					case "IconBack":
						(child as dfSprite).SpriteName = Util.GetItemRarityFrame(data.Rarity);
						break;
					case "Grade":
						{
							dfLabel label = child as dfLabel;
							label.Text = Util.GetItemGradeString(data.Grade, reward.transcendence_level);
							label.Color = grade_color;
						}
						break;
				}
			}
		}

		public void Close()
		{
			CampMgr.Instance.Escape = null;
			panel.IsVisible = false;

			if (receiver != null)
			{
				// The field is cleared before the callback runs, so a second Close, or a Close
				// reached from inside the callback, does not call it again.
				System.Action action = receiver;
				receiver = null;
				action();
			}
		}
	}
}
