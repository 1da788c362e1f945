/*
 * Previews and spends skill-experience items against the player's level. Init builds one row per
 * SKILLEXPUPITEM item definition, highest grade first, and keeps a selection tracker in exp_list
 * for each owned one. Each click on a row's use button raises that tracker's count, and
 * RefreshPreview recomputes the level, experience text and bar as if the chosen items were already
 * consumed. Use sends all chosen counts in one web request, and its callback rebuilds the rows
 * from the player's inventory. Close clears the rows and calls the receiver given to Init.
 */
namespace Ire
{
    using BMNet;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class GetEXPConfirm : MonoBehaviour
    {
        public dfPanel panel;
        public dfLabel level;
        public dfLabel exp;
        public dfProgressBar progress;
        public dfScrollPanel list;
        /// <summary>
        /// Holds only trackers for owned items; rows for unowned items are shown but never added
        /// here.
        /// </summary>
        private List<GetEXPInventoryData> exp_list = new List<GetEXPInventoryData>();
        private GameObject prefab;
        private Action receiver;
        /// <summary>
        /// Latches true once a preview reaches Define.MaxPlayerLv and blocks further selections
        /// until Remove or Clear resets it.
        /// </summary>
        private bool max_level;

        public void Init(Action receiver)
        {
            // The prefab must be loaded before SetData, because SetList instantiates it for every
            // row.
            this.prefab = ResourcesMgr.LoadResource("UI/Camp/GetExpItem") as GameObject;
            this.max_level = false;
            this.SetData();
            CampMgr.Instance.SetCloseAction(new Action(this.Close));
            CampMgr.Instance.close.IsVisible = true;
            this.receiver = receiver;
            this.panel.IsVisible = true;
        }

        /// <summary>
        /// Drops every selection back to zero and recomputes the preview, which sets max_level
        /// again if the player is already at the cap without any items.
        /// </summary>
        public void Remove()
        {
            this.max_level = false;
            int count = this.exp_list.Count;
            for (int i = 0; i < count; i++)
            {
                this.exp_list[i].Cancel();
            }
            this.RefreshPreview();
        }

        /// <summary>
        /// Adds the experience of every pending selection to the player's current total and shows
        /// progress within the level that total falls in. For example, Start_Exp 1000, End_Exp 1999
        /// and a total of 1500 give currentExp 500 and requiredExp 1000, so the label reads "500 /
        /// 1000 (50%)" and the bar is 0.5.
        /// </summary>
        private void RefreshPreview()
        {
            long exp = Player.Instance.EXP;
            int count = this.exp_list.Count;
            for (int i = 0; i < count; i++)
            {
                exp += this.exp_list[i].UpgradeEXP();
            }
            SDataPlayer player = SystemDataMgr.Instance.PlayerMgr.FindByExp(exp);
            // max_level is only ever set here, never cleared, so backing out selections needs
            // Remove or Clear to unlock clicking again.
            if (player.Level == Define.MaxPlayerLv)
            {
                this.max_level = true;
            }
            this.level.Text = string.Format(Util.LocalizedContentsString("LEVEL"), player.Level);
            long currentExp = exp - player.Start_Exp;
            // The +1 treats End_Exp as the last experience value inside the level, so the span
            // counts both ends.
            long requiredExp = (player.End_Exp + 1L) - player.Start_Exp;
            float ratio = ((float) currentExp) / ((float) requiredExp);
            this.exp.Text = Util.AppendString(new object[] { Util.ConvertNumberForm(currentExp), " / ", Util.ConvertNumberForm(requiredExp), " (", Mathf.FloorToInt(ratio * 100f), "%)" });
            this.progress.Value = ratio;
        }

        private void SetData()
        {
            this.RefreshPreview();
            List<SDataItem> list = SystemDataMgr.Instance.ItemMgr.FindByType(ItemType.SKILLEXPUPITEM);
            // The negated comparison sorts grades in descending order.
            list.Sort((x, y) => -x.Grade.CompareTo(y.Grade));
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                this.SetList(list[i]);
            }
        }

        /// <summary>
        /// Builds one row and fills its children by their names in the prefab. An unowned item gets
        /// "0 / 0" and a disabled use button. An owned item gets a tracker bound to its count
        /// label, starting at "0 / owned".
        /// </summary>
        private void SetList(SDataItem item)
        {
            InventoryData ownItem = Player.Instance.InvenMgr.GetOwnItemByIndex(item.Index);
            Color32 itemGradeColor = Util.GetItemGradeColor(item.Grade);
            dfControl control = this.list.AddPrefab(this.prefab);
            GetEXPInventoryData data = null;
            ButtonDataBinding button = null;
            int count = control.Controls.Count;
            for (int i = 0; i < count; i++)
            {
                dfControl child = control.Controls[i];
                string name = child.name;
                switch (name)
                {
                    case "IconBack":
                    {
                        dfSprite sprite = child as dfSprite;
                        sprite.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                        continue;
                    }
                    case "Icon":
                    {
                        dfSprite sprite = child as dfSprite;
                        sprite.SpriteName = item.IconName;
                        continue;
                    }
                    case "ItemName":
                    {
                        dfLabel label = child as dfLabel;
                        label.Text = Util.LocalizedNameString(item.Localize);
                        label.Color = itemGradeColor;
                        continue;
                    }
                    case "Grade":
                    {
                        dfLabel label = child as dfLabel;
                        label.Text = Util.GetItemGradeString(item.Grade, 0);
                        label.Color = itemGradeColor;
                        continue;
                    }
                    case "OwnCount":
                    {
                        child.IsVisible = true;
                        dfLabel label = child as dfLabel;
                        if (ownItem != null)
                        {
                            label.Text = Util.AppendString(new object[] { 0, " / ", ownItem.item_count });
                            // The tracker keeps the OwnCount label so its later updates write
                            // straight to this row.
                            data = new GetEXPInventoryData(ownItem, item, label);
                        }
                        else
                        {
                            label.Text = Util.AppendString(new object[] { 0, " / ", 0 });
                        }
                        continue;
                    }
                    case "UseButton":
                        if (ownItem != null)
                        {
                            child.IsEnabled = true;
                            button = child.GetComponent<ButtonDataBinding>();
                        }
                        else
                        {
                            child.IsEnabled = false;
                        }
                        break;
                }
            }
            // button and data are only assigned when the prefab has children named UseButton and
            // OwnCount, which this block relies on for owned items.
            if (ownItem != null)
            {
                button.click_binding = new Action<object>(this.UseExpItem<object>);
                button.data = data;
                this.exp_list.Add(data);
            }
        }

        /// <summary>
        /// Gathers only trackers with a non-zero count, copying each inventory entry and
        /// overwriting its count with the amount chosen. Nothing is sent when no item was chosen.
        /// </summary>
        public void Use()
        {
            List<ItemData> list = new List<ItemData>();
            int count = this.exp_list.Count;
            for (int i = 0; i < count; i++)
            {
                GetEXPInventoryData data = this.exp_list[i];
                if (this.exp_list[i].UseAmount > 0)
                {
                    ItemData item = Util.ToItemData(data.InvenData);
                    item.item_count = data.UseAmount;
                    list.Add(item);
                }
            }
            if (list.Count > 0)
            {
                WebController.Instance.UseExpItem(list, new Action<object>(this.OnUseExpItem<object>));
            }
        }

        /// <summary>
        /// Button click handler; the bound data is the row's tracker. Once the preview has reached
        /// max level, clicks are ignored entirely, including the refresh.
        /// </summary>
        private void UseExpItem<T>(T data)
        {
            if (!this.max_level)
            {
                GetEXPInventoryData data2 = data as GetEXPInventoryData;
                if (data2 != null)
                {
                    // Use refuses to go past the owned count, but the preview is refreshed either
                    // way.
                    data2.Use();
                }
                this.RefreshPreview();
            }
        }

        /// <summary>
        /// Rebuilding the rows gives new trackers at zero, so the consumed items vanish from the
        /// selection and owned counts come from the inventory again.
        /// </summary>
        private void OnUseExpItem<T>(T data)
        {
            this.Clear();
            this.SetData();
            this.RefreshPreview();
            if (Player.Instance.IsLevelUp)
            {
                Popup popup = PopupMgr.AddPopup(PopupType.LEVELUP, null);
                popup.SetData<int>(Player.Instance.Level);
            }
            Util.PlayParticle("Particle/UI/UI_Transendence_01", this.progress.CachedTransform);
        }

        public void Close()
        {
            this.Clear();
            this.prefab = null;
            // The receiver is cleared after being called so a repeated Close does not invoke it
            // twice.
            if (this.receiver != null)
            {
                this.receiver();
                this.receiver = null;
            }
            this.panel.IsVisible = false;
        }

        private void Clear()
        {
            this.max_level = false;
            this.exp_list.Clear();
            Util.AllRemoveChildControl(this.list);
        }

        /// <summary>
        /// Tracks how many units of one owned item are selected, kept between 0 and the inventory
        /// entry's item_count, and mirrors that as "chosen / owned" on its row's label.
        /// </summary>
        private class GetEXPInventoryData
        {
            private InventoryData inven_data;
            private dfLabel count_label;
            private SDataItem item_data;
            private int use_amount;

            public GetEXPInventoryData(InventoryData inven, SDataItem item, dfLabel label)
            {
                this.inven_data = inven;
                this.item_data = item;
                this.count_label = label;
            }

            public void Cancel()
            {
                this.use_amount = 0;
                this.UpdateUI();
            }

            public InventoryData InvenData
            {
                get
                {
                    return this.inven_data;
                }
            }

            public SDataItem ItemData
            {
                get
                {
                    return this.item_data;
                }
            }

            public int UseAmount
            {
                get
                {
                    return this.use_amount;
                }
            }

            public bool Use()
            {
                if (this.use_amount >= this.inven_data.item_count)
                {
                    return false;
                }
                this.use_amount++;
                this.UpdateUI();
                return true;
            }

            /// <summary>
            /// Experience the current selection would grant, e.g. 3 selected at UpgradeExp 500
            /// gives 1500.
            /// </summary>
            public int UpgradeEXP()
            {
                return (this.use_amount * this.ItemData.UpgradeExp);
            }

            public bool Unuse()
            {
                if (this.use_amount <= 0)
                {
                    return false;
                }
                this.use_amount--;
                this.UpdateUI();
                return true;
            }

            private void UpdateUI()
            {
                this.count_label.Text = Util.AppendString(new object[] { this.use_amount, " / ", this.inven_data.item_count });
            }
        }
    }
}
