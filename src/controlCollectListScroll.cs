/*
 * Fills the collection-book list through the TabControl base, one prefab row per SDataCollection
 * step. Select empties the panel and the shared control list, then SetScrollList rebuilds it, and
 * SetScrollData fills row i. A row shows the name, the grade and one icon per collect group, and
 * an icon is dimmed unless an item of that grade or higher is owned. Get is enabled only when
 * every found item is owned and the step is not yet rewarded. Once a reward request is answered,
 * the local record is updated, the next step is swapped in and the sorted list is redrawn.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 도감 목록: 행적(컬렉션)마다 모을 아이템들과 모은 상태를 보여주고, 다 모으면 보상을 받는다.
	/// </summary>
	public class controlCollectListScroll : TabControl
	{
		/// <summary>
		/// Static, so every instance returns this one list from GetControls.
		/// </summary>
		private static List<dfControl> controls = new List<dfControl>();

		private List<SDataCollection> listData;
		private GameObject prefab;

		protected override List<dfControl> GetControls()
		{
			return controls;
		}

		protected override GameObject GetListPrefab()
		{
			return prefab;
		}

		public void SetPrefab(GameObject prefab)
		{
			this.prefab = prefab;
		}

		public void SetCollectLists(List<SDataCollection> listData)
		{
			this.listData = listData;
		}

		public override void Select()
		{
			Util.AllRemoveChildControl(panel);
			controls.Clear();

			SetScrollList();
			panel.ScrollToTop();
		}

		public override void Clear()
		{
			if (panel != null)
				Util.AllRemoveChildControl(panel);
			controls.Clear();
			listData = null;
		}

		protected override bool SetScrollData(int i, dfControl list)
		{
			if (listData == null || i >= listData.Count)
				return false;

			SDataCollection data = listData[i];
			bool rewarded = IsRewarded(data);
			bool completed = true;

			for (int j = 0, count = list.Controls.Count; j < count; ++j)
			{
				dfControl control = list.Controls[j];
				switch (control.name)
				{
					case "Name":
						(control as dfLabel).Text = Util.LocalizedNameString(data.Index.ToString());
						break;
					case "Grade":
						(control as dfLabel).Text = Util.GetItemGradeString(data.InfoGrade);
						break;
					// completed comes from SetItems in the first loop and is read in the second
					// loop for Get, so the two loops must stay in this order.
					case "Items":
						completed = SetItems(control, data);
						break;
				}
			}

			for (int j = 0, count = list.Controls.Count; j < count; ++j)
			{
				dfControl control = list.Controls[j];
				switch (control.name)
				{
					case "Get":
						{
							control.IsVisible = !rewarded;
							control.IsEnabled = completed;
							ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
							binding.data = data;
							binding.click_binding = OnClickGet;
						}
						break;
					case "Complete":
						control.IsVisible = rewarded;
						break;
				}
			}

			return true;
		}

		// 모을 아이템(그룹별 InfoGrade 아이템)을 칸마다 보여준다. 모두 가졌으면 true
		private bool SetItems(dfControl items, SDataCollection data)
		{
			bool completed = true;

			for (int k = 0, count = items.Controls.Count; k < count; ++k)
			{
				dfControl slot = items.Controls[k];
				// A slot's ZOrder is its group position; for example, with 3 groups, slots with
				// ZOrder 3 or more are hidden.
				int group = slot.ZOrder;

				if (group >= data.CollectItemGroup.Length)
				{
					slot.IsVisible = false;
					continue;
				}
				slot.IsVisible = true;

				SDataItem item = FindItem(data.CollectItemGroup[group], data.InfoGrade);
				// When the group has no item of InfoGrade, the slot stays visible but untouched
				// and does not block completion.
				if (item == null)
					continue;

				bool own = IsOwned(item);
				if (own == false)
					completed = false;

				dfSprite icon = slot as dfSprite;
				if (icon == null)
					icon = slot.GetComponentInChildren<dfSprite>();
				if (icon != null)
				{
					icon.SpriteName = item.IconName;
					icon.Opacity = own ? 1f : 0.4f;
				}

				ButtonDataBinding binding = slot.GetComponent<ButtonDataBinding>();
				if (binding != null)
				{
					binding.data = item;
					binding.click_binding = Singleton<CollectBooksMgr>.Instance.OpenItemInfo<object>;
					binding.long_binding = Singleton<CollectBooksMgr>.Instance.EquipItem<object>;
				}
			}

			return completed;
		}

		private SDataItem FindItem(string group, int grade)
		{
			List<SDataItem> items = SystemDataMgr.Instance.ItemMgr.FindByGroup(group);
			for (int i = 0, count = items.Count; i < count; ++i)
			{
				if (items[i].Grade == grade)
					return items[i];
			}
			return null;
		}

		private bool IsOwned(SDataItem item)
		{
			// In bTest mode every found item counts as missing.
			if (Singleton<CollectBooksMgr>.Instance.bTest)
				return false;

			List<InventoryData> owns = Player.Instance.InvenMgr.GetOwnItemsByGroup(item.Group);
			for (int i = 0, count = owns.Count; i < count; ++i)
			{
				SDataItem own = SystemDataMgr.Instance.ItemMgr.Find(owns[i].item_index, false);
				// Any owned item of the same group at an equal or higher grade counts; for
				// example, a grade 4 item covers a grade 3 slot.
				if (own != null && own.Grade >= item.Grade)
					return true;
			}
			return false;
		}

		// 이 단계의 보상을 이미 받았나?
		private bool IsRewarded(SDataCollection data)
		{
			List<CollectionData> datas = GetCollectionData(data.Category);
			if (datas == null)
				return false;

			for (int i = 0, count = datas.Count; i < count; ++i)
			{
				// Only the first record with this index decides; a stored collect_grade of 2 marks
				// steps of grade 2 or lower as rewarded.
				if (datas[i].collect_index == data.Index)
					return datas[i].collect_grade >= data.Grade;
			}
			return false;
		}

		private List<CollectionData> GetCollectionData(ItemCategory category)
		{
			Res_CollectionList info = Singleton<CollectBooksMgr>.Instance.responeCollection;
			if (info == null)
				return null;

			switch (category)
			{
				case ItemCategory.Weapon:
					return info.weapon_data;
				case ItemCategory.Armor:
					return info.armor_data;
				case ItemCategory.Accessory:
					return info.accessory_data;
			}
			return null;
		}

		private CollectionType GetCollectionType(ItemCategory category)
		{
			switch (category)
			{
				case ItemCategory.Armor:
					return CollectionType.Armor;
				case ItemCategory.Accessory:
					return CollectionType.Accessory;
				default:
					return CollectionType.Weapon;
			}
		}

		private SDataCollection reward;

		private void OnClickGet(object data)
		{
			SDataCollection collection = data as SDataCollection;
			if (collection == null || IsRewarded(collection) || Singleton<CollectBooksMgr>.Instance.bTest)
				return;

			reward = collection;
			// CampMgr's close is turned off while the request is out, and OnCollectionSuccess
			// turns it back on.
			CampMgr.Instance.EnableClose(false);
			WebController.Instance.RequestCollectionSuccess(GetCollectionType(collection.Category), collection.Index, (byte)collection.Grade, OnCollectionSuccess);
		}

		// 보상을 받았다: 받은 단계를 기록하고, 행적을 다음 단계로 바꿔 목록을 다시 그린다.
		private void OnCollectionSuccess<T>(T data)
		{
			CampMgr.Instance.EnableClose(true);

			SDataCollection collection = reward;
			// reward is cleared first, so an answer with no pending step does nothing more.
			reward = null;
			if (collection == null)
				return;

			List<CollectionData> datas = GetCollectionData(collection.Category);
			if (datas != null)
			{
				CollectionData found = datas.Find(x => x.collect_index == collection.Index);
				if (found == null)
				{
					// A missing record is created here so that IsRewarded sees the new grade on
					// the redraw.
					found = new CollectionData();
					found.collect_type = (int)GetCollectionType(collection.Category);
					found.collect_index = collection.Index;
					datas.Add(found);
				}
				found.collect_grade = collection.Grade;
			}

			Dictionary<int, SDataCollection[]> grades = SystemDataMgr.Instance.CollectionMgr.FindByCategoryDictionary(collection.Category);
			SDataCollection[] steps;
			// The row becomes steps[Grade] only while Grade is below the step count; for example,
			// with 3 steps, Grade 2 swaps in steps[2], and Grade 3 keeps the rewarded row.
			if (grades != null && grades.TryGetValue(collection.Index, out steps) && collection.Grade < steps.Length)
			{
				int index = listData.IndexOf(collection);
				if (index >= 0)
					listData[index] = steps[collection.Grade];
			}

			Singleton<CollectBooksMgr>.Instance.SortCollectionList(listData);
			Select();
		}
	}
}
