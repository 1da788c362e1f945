/*
 * Shows a scrolling list of owned items that can replace the current item on an upgrade, compose
 * or transcendence screen. Init builds the list for the given filter. Only when that list is
 * non-empty does it fill the scroll panel, store the receiver and swap the camp close action for
 * Close, saving the previous one. Clicking an entry hands its inventory data to the receiver and
 * closes the list. Close restores the saved close action, removes the entries and hides the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
public class ChangeTargetItemConfirm : MonoBehaviour
{
    public dfPanel panel;
    public dfScrollPanel scroll;

    /// <summary>
    /// Set by Init only when a list is shown, and cleared by Close.
    /// </summary>
    private Action<InventoryData> receiver;
    /// <summary>
    /// Holds the close action that was in place before Init, so Close can put it back.
    /// </summary>
    private Action backup;

    /// <summary>
    /// None matches no case in Init, so no list is built and nothing is shown.
    /// </summary>
    public enum ChangeItemFilter
    {        
		None = 0,
		Upgrade,
        Compose,
        Transcendence,
    };

    public void Init(ChangeItemFilter filter, InventoryData cur_item, Action<InventoryData> receiver)
    {
        SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(cur_item.item_index);
        List<InventoryData> data_list = null;
        
        switch (filter)
        {
        case ChangeItemFilter.Upgrade:
            data_list = GetUpgradeItems(item_data);
            break;
        case ChangeItemFilter.Compose:
            data_list = GetComposeItems(item_data);
            break;
        case ChangeItemFilter.Transcendence:
            data_list = GetTranscendenceItems(item_data);
            break;
        }

        // A null or empty list leaves the panel hidden, the receiver unset and the close action
        // unchanged.
        if (data_list != null && data_list.Count > 0)
        {
            SetList(data_list);
            this.receiver = receiver;
            panel.IsVisible = true;
            backup = CampMgr.Instance.Close_Action;
            CampMgr.Instance.SetCloseAction(Close);
        }
    }
    
	/// <summary>
	/// Maps the current grade to a band of four grades and lists owned items of the same category
	/// within it. Example: grade 7 gives 6 to 9 and grade 12 gives 11 to 14. Grades above 30 leave
	/// both bounds at 0.
	/// </summary>
	private List<InventoryData> GetUpgradeItems(SDataItem item_data)
    {
        int start = 0;
        int end = 0;
        if (item_data.Grade <= 5)
        {
            start = 1;
            end = 4;
        }
        else if (item_data.Grade <= 10)
        {
            start = 6;
            end = 9;
        }
        else if (item_data.Grade <= 15)
        {
            start = 11;
            end = 14;
        }
        else if (item_data.Grade <= 20)
        {
            start = 16;
            end = 19;
        }
        else if (item_data.Grade <= 25)
        {
            start = 21;
            end = 24;
        }
        else if (item_data.Grade <= 30)
        {
            start = 26;
            end = 29;
        }

        return Player.Instance.InvenMgr.GetOwnItemsByCategoryWithGrade(start, end, item_data.Category, false);
    }

    /// <summary>
    /// Keeps owned items of the same category whose item data has a non-zero Compose.
    /// </summary>
    private List<InventoryData> GetComposeItems(SDataItem item_data)
    {
        List<InventoryData> items = Player.Instance.InvenMgr.GetOwnItemsByCategory(item_data.Category, true);
        items.RemoveAll(x =>
        {
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(x.item_index);
            return data.Compose == 0;
        });

        return items;
    }

    /// <summary>
    /// Keeps owned items of the same category whose item data has a non-zero TranscendenceIndex.
    /// </summary>
    private List<InventoryData> GetTranscendenceItems(SDataItem item_data)
    {
        List<InventoryData> items = Player.Instance.InvenMgr.GetOwnItemsByCategory(item_data.Category, true);
        items.RemoveAll(x =>
        {
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(x.item_index);
            return data.TranscendenceIndex == 0;
        });

        return items;
    }

    /// <summary>
    /// Adds one prefab instance for each item. Its children are filled by name and any unmatched
    /// child is hidden. The entry itself is bound as the click target carrying its inventory data.
    /// </summary>
    private void SetList(List<InventoryData> items)
    {
        GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/Item") as GameObject;

        for (int i = 0, count = items.Count; i < count; ++i)
        {
            InventoryData inven = items[i];
            SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
            Color32 grade_color = Util.GetItemGradeColor(item.Grade);

			dfControl control = scroll.AddPrefab(prefab);
            dfSprite bg = control as dfSprite;
            bg.SpriteName = Util.GetItemRarityFrame(item.Rarity);

            for (int j = 0, max = control.Controls.Count; j < max; ++j)
            {
                dfControl obj = control.Controls[j];

                switch (obj.name)
                {
                case "Icon":
                    dfSprite sprite = obj as dfSprite;
                    sprite.SpriteName = item.IconName;
                    break;
                case "Equip":
					// The equip mark shows for equipped items, except for the one item index
					// excluded here.
					if (inven.item_index != 24999 && inven.item_state == (int)ItemState.Equip)
                    {
						obj.IsVisible = true;
					}
                    else
                    {
                        obj.IsVisible = false;
                    }
                    break;
                case "Name":
                    dfLabel name = obj as dfLabel;
                    name.Text = Util.LocalizedNameString(item.Localize);
                    name.Color = grade_color;
                    break;
                case "Grade":
                    dfLabel grade = obj as dfLabel;
                    grade.Text = Util.GetItemGradeString(item.Grade, inven.transcendence_level);
                    grade.Color = grade_color;
                    break;
                case "Step":
                    if (item.Category == ItemCategory.Equipment || item.Category == ItemCategory.Element)
                    {
                        obj.IsVisible = true;
                        dfLabel step = obj as dfLabel;
                        step.Text = Util.GetItemGradeStep(item.Step);
                    }
                    else
                    {
                        obj.IsVisible = false;
                    }
                    break;
                case "Count":
                    if (item.MaxCount > 1)
                    {
                        obj.IsVisible = true;
                        dfLabel count_label = obj as dfLabel;
                        count_label.Text = Util.AppendString("x", inven.item_count);
                    }
                    else
                    {
                        obj.IsVisible = false;
                    }
                    break;
                case "Lock":
                    obj.IsVisible = inven.is_lock;
					break;

                default:
                    obj.IsVisible = false;
                    break;
                }
            }

            ButtonDataBinding bind = control.GetComponent<ButtonDataBinding>();
            bind.data = inven;
            bind.click_binding = SelectItem;
        }
    }

    private void SelectItem<T>(T data)
    {
        InventoryData inven = data as InventoryData;
        // The receiver is called before Close, because Close nulls it.
        receiver(inven);
        Close();
    }

    public void Close()
    {
        // backup is nulled after it is restored, so a second Close does not restore it again.
        if (backup != null)
        {
            CampMgr.Instance.SetCloseAction(backup);
            backup = null;
        }

        // Removes the entries so the next Init starts with an empty scroll panel.
        Util.AllRemoveChildControl(scroll);
        receiver = null;
        panel.IsVisible = false;
    }
}
}
