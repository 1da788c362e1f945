/*
 * Keeps the player's owned items in two dictionaries keyed by inventory serial number, one for
 * weapons, armor and accessories and one for shards and expendables. It mirrors them in five
 * per-category lists that stay sorted by SortByGrade. Server updates come in through SetItem and
 * AddItem, which replace, stack, clamp or remove entries and keep the dictionary and the list for
 * that category in step. Equipped items live in a default ItemSet, and an optional array of saved
 * presets, chosen by the preset field, can override them slot by slot. InitInventory must run
 * before any equip query because it creates the default set.
 */
using System.Collections.Generic;
using BMNet;

namespace Ire
{
    /// <summary>
    /// 인벤토리 관리자
    /// </summary>
	public class InventoryMgr
    {
        #region Class
        /// <summary>
        /// 타입별 정렬
        /// </summary>
        public class SortByType : IComparer<InventoryData>
        {
            /// <summary>
            /// 정렬
            /// </summary>
            /// <returns>정렬 값</returns>
            public int Compare(InventoryData item1, InventoryData item2)
            {
                // Orders items by their Type from the item table alone. This assumes that both
                // item_index values resolve to table rows.
                SDataItem data1 = SystemDataMgr.Instance.ItemMgr.Find(item1.item_index);
                SDataItem data2 = SystemDataMgr.Instance.ItemMgr.Find(item2.item_index);
                return data1.Type.CompareTo(data2.Type);
            }
        }

        /// <summary>
        /// 등급별 정렬
        /// </summary>
        public class SortByGrade : IComparer<InventoryData>
        {
            /// <summary>
            /// 정렬
            /// </summary>
            /// <returns>정렬 값</returns>
            public int Compare(InventoryData item1, InventoryData item2)
            {
                // Both table rows are looked up before any comparison, so every item being sorted
                // must resolve in the item table.
                SDataItem data1 = SystemDataMgr.Instance.ItemMgr.Find(item1.item_index);
                SDataItem data2 = SystemDataMgr.Instance.ItemMgr.Find(item2.item_index);
                // Negating the comparison puts the higher item_state first, so equipped items
                // (state 1) come before unequipped ones (state 0).
                int value = -item1.item_state.CompareTo(item2.item_state);
                if (value != 0) return value;
                // Both items have the same state here. When both are equipped, only Type decides
                // the order and the grade and transcendence keys are skipped.
                if (item1.item_state == 1) return data1.Type.CompareTo(data2.Type);
                // Negated comparisons give descending order. For unequipped items of grade 3 and
                // 5, 3.CompareTo(5) is -1, negated to 1, so the grade 5 item sorts first.
                value = -data1.Grade.CompareTo(data2.Grade);
                if (value != 0) return value;
                // A tie on grade falls through to the higher transcendence_level first, then to
                // Type ascending, then to the higher table Index first.
                value = -item1.transcendence_level.CompareTo(item2.transcendence_level);
                if (value != 0) return value;
                value = data1.Type.CompareTo(data2.Type);
                if (value != 0) return value;
                value = -data1.Index.CompareTo(data2.Index);
                return value;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Starts true. No shown method reads or clears it.
        /// </summary>
        public bool need_inven_update = true;
        /// <summary>
        /// Index into itemPreset of the chosen preset. The value -1, or any value outside the
        /// array, means no preset is active, and every preset-aware method checks the bounds before
        /// using it.
        /// </summary>
        public int preset = -1;
        public int PresetCount
        {
            // Holds the count last passed to SetPreset. This can be smaller than
            // itemPreset.Length, because SetPreset never shrinks the array.
            get { return preset_count; }
        }
        public ItemSet ItemPreset
        {
            get
            {
                // Returns null rather than throwing when presets were never loaded or the selected
                // index is out of range.
                if (itemPreset != null && preset >= 0 && preset < itemPreset.Length)
                {
                    return itemPreset[preset];
                }
                return null;
            }
        }
        public int InventoryCount
        {
            // Counts distinct entries (stacks), not the sum of item_count. A stack of 50 potions
            // adds 1.
            get { return ownEquipmentItems.Count + ownSubsidiaryItems.Count; }
        }
        public int InvenIndex
        {
            // Only stores the index. SetInvenSlot must be called afterwards to look up the
            // matching slot data.
            set { inven_index = value; }
        }
        public int MaxInventory
        {
            get
            {
                if (inven_slot != null)
                {
                    return inven_slot.SlotCount;
                }
                // Without slot data the capacity is unbounded, so IsMax stays false until
                // SetInvenSlot has loaded a slot.
                return int.MaxValue;
            }
        }
        public bool IsMax
        {
            // Compares the stack count against capacity. With 40 stacks and a SlotCount of 40 it
            // is already true.
            get { return InventoryCount >= MaxInventory; }
        }
        public SDataInventorySlot InvenSlot
        {
            get { return inven_slot; }
        }
        #endregion

        #region Setter
        /// <summary>
        /// 인벤토리 슬롯 설정
        /// </summary>
        public void SetInvenSlot()
        {
            // Looks up slot data using whatever inven_index holds at the time, which is 0 after
            // InitInventory unless InvenIndex was set first.
            inven_slot = SystemDataMgr.Instance.InvenSlotMgr.Find(inven_index);
        }

        /// <summary>
        /// 인벤토리 정보 초기화
        /// </summary>
        public void InitInventory()
        {
            // Resets capacity as well as contents. MaxInventory reports int.MaxValue until
            // SetInvenSlot runs again.
            inven_index = 0;
            inven_slot = null;
            // Creates the default equipped set. Until this runs, equippedItems is null, so the
            // equip queries and setters depend on this call coming first.
            equippedItems = new ItemSet("DEFAULT", null);
            // Presets, the selected preset index and the changed-item serial lists are left as
            // they are. Only ownership data and the equipped set are reset.
            ownEquipmentItems.Clear();
            ownSubsidiaryItems.Clear();
            weapons.Clear();
            armors.Clear();
            accessories.Clear();
            shards.Clear();
            expendables.Clear();
        }

        /// <summary>
        /// 해당 등급 이상의 종류의 아이템을 보유하고 있는지 여부
        /// </summary>
        /// <returns>보유 여부</returns>
        public bool IsOwnItemsByCategoryWithGrade(int min_grade, ItemCategory category)
        {
            // Callers must pass one of the five listed categories. Any other value leaves group
            // unassigned before group.Count is read.
            List<InventoryData> group = null;
            switch (category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                    group = weapons;
                    break;
                case ItemCategory.CATEGORY_ARMOR:
                    group = armors;
                    break;
                case ItemCategory.CATEGORY_ACCESSORY:
                    group = accessories;
                    break;
                case ItemCategory.CATEGORY_SHARD:
                    group = shards;
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                    group = expendables;
                    break;
            }
            int count = group.Count;
            for (int i = 0; i < count; i++)
            {
                // Stops at the first owned item whose table grade reaches min_grade. An empty
                // category list returns false.
                SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(group[i].item_index);
                if (data.Grade >= min_grade) return true;
            }
            return false;
        }

        /// <summary>
        /// 아이템 인덱스로 보유 중인 아이템 정보 조회
        /// </summary>
        /// <returns>보유 중인 아이템 정보</returns>
        public InventoryData GetOwnItemByIndex(int index)
        {
            // The item table decides which dictionary is searched. This assumes the index resolves
            // to a row, because data is read without a null check.
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(index);
            switch (data.Category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                case ItemCategory.CATEGORY_ARMOR:
                case ItemCategory.CATEGORY_ACCESSORY:
                    // Scans every owned entry and returns the first one whose item_index matches.
                    // If several stacks or copies share an index, which one comes back follows the
                    // dictionary's enumeration order.
                    foreach (InventoryData item in ownEquipmentItems.Values)
                    {
                        if (index == item.item_index) return item;
                    }
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                case ItemCategory.CATEGORY_SHARD:
                    foreach (InventoryData item in ownSubsidiaryItems.Values)
                    {
                        if (index == item.item_index) return item;
                    }
                    break;
            }
            // Also reached when the category is none of the five handled ones.
            return null;
        }

        /// <summary>
        /// 분류별 보유 중인 아이템 정보 리스트 조회
        /// </summary>
        /// <param name="include_locked">제외할 대상 포함 여부</param>
        /// <returns>보유 중인 아이템 정보 리스트</returns>
        public List<InventoryData> GetOwnItemsByCategory(ItemCategory category, bool include_locked = true)
        {
            List<InventoryData> group = null;
            switch (category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                    // Each branch returns a new list holding the same InventoryData objects.
                    // Callers can reorder or filter the list without disturbing the internal
                    // sorted list, but changes to the items themselves are shared.
                    group = new List<InventoryData>(weapons);
                    break;
                case ItemCategory.CATEGORY_ARMOR:
                    group = new List<InventoryData>(armors);
                    break;
                case ItemCategory.CATEGORY_ACCESSORY:
                    group = new List<InventoryData>(accessories);
                    break;
                case ItemCategory.CATEGORY_SHARD:
                    group = new List<InventoryData>(shards);
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                    group = new List<InventoryData>(expendables);
                    break;
                default:
                    // An unknown category returns null instead of an empty list.
                    return null;
            }

            return group;
        }

        public List<InventoryData> GetOwnItemsByType(ItemType type)
        {
            List<InventoryData> group = null;
            // Maps the type to its category list to limit the scan. The type must be one of the
            // listed cases, or group stays unassigned when its Count is read.
            switch (type)
            {
                case ItemType.TYPE_WEAPON_1H_AXE:
                case ItemType.TYPE_WEAPON_1H_SWORD:
                case ItemType.TYPE_WEAPON_1H_MACE:
                case ItemType.TYPE_WEAPON_2H_STAFF:
                case ItemType.TYPE_WEAPON_2H_BOW:
                case ItemType.TYPE_WEAPON_2H_FLAIL:
                    group = weapons;
                    break;
                case ItemType.TYPE_ARMOR_CLOTH:
                case ItemType.TYPE_ARMOR_HEAVY:
                case ItemType.TYPE_ARMOR_LEATHER:
                case ItemType.TYPE_ARMOR_LIGHT:
                case ItemType.TYPE_ARMOR_PLATE:
                    group = armors;
                    break;
                // TYPE_ARMOR_ACCESSORY is searched in the accessories list, not in armors.
                case ItemType.TYPE_ARMOR_ACCESSORY:
                case ItemType.TYPE_ACCESSORY_BRACELET:
                case ItemType.TYPE_ACCESSORY_EARRING:
                case ItemType.TYPE_ACCESSORY_NECKLACE:
                    group = accessories;
                    break;
                case ItemType.TYPE_SHARD_LIGHT:
                case ItemType.TYPE_SHARD_FIRE:
                case ItemType.TYPE_SHARD_FROST:
                case ItemType.TYPE_SHARD_SHADOW:
                    group = shards;
                    break;
                // The transcendence material type is kept with the expendables.
                case ItemType.TYPE_TRANSCENDENCE_MATERIAL:
                case ItemType.TYPE_EXPENDABLE_FOOD:
                case ItemType.TYPE_EXPENDABLE_WARP:
                case ItemType.TYPE_EXPENDABLE_CONUMABLE:
                case ItemType.TYPE_EXPENDABLE_ACTIVE:
                    group = expendables;
                    break;
            }
            List<InventoryData> result = new List<InventoryData>();
            int count = group.Count;
            for (int i = 0; i < count; i++)
            {
                InventoryData data = group[i];
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(group[i].item_index);
                // Filters by the exact type, so asking for TYPE_WEAPON_1H_SWORD skips axes in the
                // same weapons list. The result keeps the list's SortByGrade order.
                if (item.Type == type) result.Add(data);
            }
            return result;
        }

        /// <summary>
        /// 해당 등급 범위 내의 분류별 보유 중인 아이템 정보 리스트 조회
        /// </summary>
        /// <param name="include_locked">제외할 대상 포함 여부</param>
        /// <returns>보유 중인 아이템 정보 리스트</returns>
        public List<InventoryData> GetOwnItemsByCategoryWithGrade(int min_grade, int max_grade, ItemCategory category, bool include_locked = true)
        {
            List<InventoryData> group = null;
            // Same category-to-list mapping as IsOwnItemsByCategoryWithGrade, with the same
            // requirement that the category is one of the five.
            switch (category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                    group = weapons;
                    break;
                case ItemCategory.CATEGORY_ARMOR:
                    group = armors;
                    break;
                case ItemCategory.CATEGORY_ACCESSORY:
                    group = accessories;
                    break;
                case ItemCategory.CATEGORY_SHARD:
                    group = shards;
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                    group = expendables;
                    break;
            }
            List<InventoryData> result = new List<InventoryData>();
            int count = group.Count;
            for (int i = 0; i < count; i++)
            {
                InventoryData data = group[i];
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(group[i].item_index);
                // Both bounds are inclusive. With min 2 and max 4, grades 2, 3 and 4 are kept. If
                // min_grade is greater than max_grade the result is empty.
                if (item.Grade >= min_grade && item.Grade <= max_grade) result.Add(data);
            }
            return result;
        }

        /// <summary>
        /// 특정 그룹의 보유 중인 아이템 정보 리스트 조회
        /// </summary>
        /// <returns>보유 중인 아이템 정보 리스트</returns>
        public List<InventoryData> GetOwnItemsByGroup(params string[] group)
        {
            // Copies the params array into a list so that Contains can be used. With no group
            // names passed, nothing matches and the result is empty.
            List<string> list = new List<string>(group);
            List<InventoryData> result = new List<InventoryData>();
            // Equipment entries come first in the result, then subsidiary ones. Within each part
            // the order follows dictionary enumeration, not the sorted lists.
            foreach (InventoryData data in ownEquipmentItems.Values)
            {
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
                if (list.Contains(item.Group)) result.Add(data);
            }
            foreach (InventoryData data in ownSubsidiaryItems.Values)
            {
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
                if (list.Contains(item.Group)) result.Add(data);
            }
            return result;
        }

        public List<InventoryData> GetOwnItemsBySubGroup(List<InventoryData> group, params string[] subgroup)
        {
            // Narrows a list the caller already holds, such as the output of GetOwnItemsByGroup,
            // to items whose table SubGroup is one of the given names. The input list is not
            // changed.
            List<string> list = new List<string>(subgroup);
            List<InventoryData> result = new List<InventoryData>();
            int count = group.Count;
            for (int i = 0; i < count; i++)
            {
                InventoryData data = group[i];
                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
                if (list.Contains(item.SubGroup)) result.Add(data);
            }
            return result;
        }

        public List<InventoryData> GetOwnItemsByGroup(ItemType type, params string[] group)
        {
            List<string> list = new List<string>(group);
            List<InventoryData> result = new List<InventoryData>();
            // Equipment types search only ownEquipmentItems. Every other type falls to the default
            // branch and searches ownSubsidiaryItems, so an item is kept only if it matches both
            // the exact type and one of the group names.
            switch (type)
            {
                case ItemType.TYPE_WEAPON_1H_AXE:
                case ItemType.TYPE_WEAPON_1H_SWORD:
                case ItemType.TYPE_WEAPON_1H_MACE:
                case ItemType.TYPE_WEAPON_2H_STAFF:
                case ItemType.TYPE_WEAPON_2H_BOW:
                case ItemType.TYPE_WEAPON_2H_FLAIL:
                case ItemType.TYPE_ARMOR_CLOTH:
                case ItemType.TYPE_ARMOR_HEAVY:
                case ItemType.TYPE_ARMOR_LEATHER:
                case ItemType.TYPE_ARMOR_LIGHT:
                case ItemType.TYPE_ARMOR_PLATE:
                case ItemType.TYPE_ARMOR_ACCESSORY:
                case ItemType.TYPE_ACCESSORY_BRACELET:
                case ItemType.TYPE_ACCESSORY_EARRING:
                case ItemType.TYPE_ACCESSORY_NECKLACE:
                    foreach (InventoryData data in ownEquipmentItems.Values)
                    {
                        SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
                        if (item.Type == type && list.Contains(item.Group))
                        {
                            result.Add(data);
                        }
                    }
                    break;
                default:
                    foreach (InventoryData data in ownSubsidiaryItems.Values)
                    {
                        SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(data.item_index);
                        if (item.Type == type && list.Contains(item.Group))
                        {
                            result.Add(data);
                        }
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// 보유 중인 아이템 수량 조회
        /// </summary>
        /// <returns>보유 중인 아이템 수량</returns>
        public int GetOwnItemCount(int index)
        {
            // Returns the count of the first matching stack only. A missing index gives 0, not
            // null.
            InventoryData data = GetOwnItemByIndex(index);
            if (data != null) return data.item_count;
            return 0;
        }

        /// <summary>
        /// 장착한 아이템 정보 조회
        /// </summary>
        /// <returns>장착한 아이템 정보</returns>
        public InventoryData GetEquippedItem(EquipSlot slot)
        {
            // With a valid preset selected, the preset's item for this slot wins, and the default
            // equipped set is used only when the preset leaves that slot empty.
            if (itemPreset != null && preset >= 0 && preset < itemPreset.Length)
            {
                InventoryData item = itemPreset[preset].GetItem(slot);
                if (item != null)
                {
                    return item;
                }
                return equippedItems.GetItem(slot);
            }
            else
            {
                return equippedItems.GetItem(slot);
            }
        }

        public SDataItem GetEquippedItemData(EquipSlot slot)
        {
            InventoryData item = GetEquippedItem(slot);
            // Returns null for an empty slot. Otherwise it returns the item table row, which may
            // itself be null for an unknown index.
            if (item != null) return SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            return null;
        }

        /// <summary>
        /// 장착한 아이템 정보 조회
        /// </summary>
        /// <returns>장착한 아이템 정보 리스트</returns>
        public List<InventoryData> GetEquippedItems()
        {
            if (itemPreset != null && preset >= 0 && preset < itemPreset.Length)
            {
                // 프리셋을 체크했을 경우 무기가 제일 우선, 타입별로 체크
                List<InventoryData> result = new List<InventoryData>(equippedItems.GetItems());
                // This local shadows the preset field, so this.preset is used to pick the array
                // element, while preset here is a working copy of that set's items.
                List<InventoryData> preset = new List<InventoryData>(itemPreset[this.preset].GetItems());
                int count = result.Count;
                int preset_count = preset.Count;
                // Each equipped item is replaced by the first preset item that is also a weapon or
                // has the same Type. The matched preset item is removed from the copy so it cannot
                // fill a second slot. For example, with equipped sword and plate armor and a
                // preset holding a bow, the sword becomes the bow and the armor stays. Preset
                // items that match nothing are not added.
                for (int i = 0; i < count; i++)
                {
                    InventoryData source = result[i];
                    SDataItem source_data = SystemDataMgr.Instance.ItemMgr.Find(source.item_index);
                    for (int j = 0; j < preset_count; j++)
                    {
                        InventoryData dest = preset[j];
                        SDataItem dest_data = SystemDataMgr.Instance.ItemMgr.Find(dest.item_index);
                        if ((source_data.Category == ItemCategory.CATEGORY_WEAPON && dest_data.Category == ItemCategory.CATEGORY_WEAPON)
                            || source_data.Type == dest_data.Type)
                        {
                            result[i] = dest;
                            preset.RemoveAt(j);
                            preset_count--;
                            break;
                        }
                    }
                }
                return result;
            }
            else
            {
                // With no valid preset, returns whatever GetItems yields for the default set,
                // without copying it here.
                return equippedItems.GetItems();
            }
        }

        public List<SDataItem> GetEquippedItemsData()
        {
            List<SDataItem> result = new List<SDataItem>();
            List<InventoryData> items = GetEquippedItems();
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                InventoryData item = items[i];
                // Skips empty slots and entries with item index 0, so the result can be shorter
                // than the slot count.
                if (item != null && item.item_index != 0)
                {
                    result.Add(SystemDataMgr.Instance.ItemMgr.Find(item.item_index));
                }
            }
            return result;
        }

        /// <summary>
        /// 아이템 장착
        /// </summary>
        public void EquipItem(long sn)
        {
            // Only items in the equipment dictionary can be equipped. An unknown serial number is
            // ignored.
            InventoryData item = FindEquipmentItem(sn);
            if (item == null) return;
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            EquipSlot slot = Util.GetEquipSlot(data.Type);
            // Clears the state of whatever currently fills the slot before the new item takes it.
            // Because GetEquippedItem looks at the active preset first, the item reset may be the
            // preset's item rather than the default set's.
            UnEquipItem(slot);
            // Sets item_state to 1 before the re-sort so that SortByGrade moves this item to the
            // front of its category list.
            item.item_state = 1;
            equippedItems.ChangeSet(slot, item);
            // Shards and expendables have no branch here, so their lists are not re-sorted.
            switch (data.Category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                    Sort(weapons);
                    break;
                case ItemCategory.CATEGORY_ARMOR:
                    Sort(armors);
                    break;
                case ItemCategory.CATEGORY_ACCESSORY:
                    Sort(accessories);
                    break;
            }
        }

        /// <summary>
        /// 아이템 장착해제
        /// </summary>
        public void UnEquipItem(EquipSlot slot)
        {
            // Only the state flag is reset. The item stays in its ItemSet slot until something
            // else replaces it there.
            InventoryData item = GetEquippedItem(slot);
            if (item != null)
            {
                item.item_state = 0;
            }
        }

        /// <summary>
        /// 아이템 정보 리스트 초기화
        /// </summary>
        public void ClearItems()
        {
            // Unlike InitInventory, this keeps the equipped set, the slot data and the
            // changed-item lists.
            ownEquipmentItems.Clear();
            ownSubsidiaryItems.Clear();
            weapons.Clear();
            armors.Clear();
            accessories.Clear();
            shards.Clear();
            expendables.Clear();
        }

        /// <summary>
        /// 아이템 정보 리스트 갱신
        /// </summary>
        /// <param name="items">재지정할 아이템 정보 리스트</param>
        public void SetItems(List<ItemData_Transcendence> items)
        {
            // A null list is ignored. Each element goes to the ItemData_Transcendence overload of
            // SetItem.
            if (items == null) return;
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                ItemData_Transcendence item = items[i];
                SetItem(item);
            }
        }

        /// <summary>
        /// 아이템 정보 리스트 갱신
        /// </summary>
        /// <param name="items">재지정할 아이템 정보 리스트</param>
        public void SetItems(List<ItemData> items)
        {
            // Routes each element to the ItemData overload, which only updates or removes entries
            // that already exist.
            if (items == null) return;
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                ItemData item = items[i];
                SetItem(item);
            }
        }

        public void InitItems(List<InventoryData> items)
        {
            if (items == null) return;
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                InventoryData item = items[i];
                // Runs with is_new, max_warning and sort all false, so bulk loading marks nothing
                // as changed, shows no toasts, and sorts each list once at the end instead of
                // after every item.
                SetItem(item, false, false, false);
            }
            SortAll();
        }

        public void AddItems(List<InventoryData> items)
        {
            if (items == null) return;
            int count = items.Count;
            for (int i = 0; i < count; i++)
            {
                InventoryData item = items[i];
                // Merges each item without sorting and sorts every list once at the end. Warnings
                // and changed-item marks still apply because AddItem passes true for both.
                AddItem(item, false);
            }
            SortAll();
        }

        /// <summary>
        /// 아이템 정보 갱신
        /// </summary>
        /// <param name="item">재지정할 아이템 정보</param>
        /// <returns>갱신 여부</returns>
        public bool SetItem(ItemData_Transcendence item)
        {
            if (item == null) return false;
            // Only entries with a count of zero or less pass this check. The overload then removes
            // the matching equipment entry, and it never adds or updates one.
            if (item.item_count > 0) return false;
            if (item.item_index == 0) return false;
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            if (data == null) return false;
            InventoryData label_item = null;
            // Only the equipment dictionary is searched. If the serial number is unknown, the call
            // still returns true with nothing removed.
            if (ownEquipmentItems.TryGetValue(item.inven_sn, out label_item))
            {
                ownEquipmentItems.Remove(item.inven_sn);
                RemoveAtList(data.Category, label_item);
            }
            return true;
        }

        /// <summary>
        /// 아이템 정보 갱신
        /// </summary>
        /// <param name="item">재지정할 아이템 정보</param>
        /// <returns>갱신 여부</returns>
        public bool SetItem(ItemData item)
        {
            if (item == null) return false;
            if (item.item_index == 0) return false;
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            if (data == null) return false;
            InventoryData label_item = null;
            // Updates only entries that already exist. A serial number that is not owned is
            // ignored, yet the call still returns true.
            switch (data.Category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                case ItemCategory.CATEGORY_ARMOR:
                case ItemCategory.CATEGORY_ACCESSORY:
                    if (ownEquipmentItems.TryGetValue(item.inven_sn, out label_item))
                    {
                        // A count of exactly zero removes the entry from both the dictionary and
                        // its category list. Any other value overwrites the count with no clamp
                        // and no re-sort.
                        if (item.item_count == 0)
                        {
                            ownEquipmentItems.Remove(item.inven_sn);
                            RemoveAtList(data.Category, label_item);
                        }
                        else
                        {
                            label_item.item_count = item.item_count;
                        }
                    }
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                case ItemCategory.CATEGORY_SHARD:
                    if (ownSubsidiaryItems.TryGetValue(item.inven_sn, out label_item))
                    {
                        if (item.item_count == 0)
                        {
                            ownSubsidiaryItems.Remove(item.inven_sn);
                            RemoveAtList(data.Category, label_item);
                        }
                        else
                        {
                            label_item.item_count = item.item_count;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 아이템 정보 갱신
        /// </summary>
        /// <param name="item">재지정할 아이템 정보</param>
        /// <returns>갱신 여부</returns>
        public bool SetItem(InventoryData item, bool is_new = true, bool max_warning = true, bool sort = true)
        {
            // Rejects null and unset indexes before the table lookup.
            if (item == null || item.item_index == 0) return false;
            if (item.item_index == 0) return false;
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            if (data == null) return false;
            InventoryData label_item = null;
            switch (data.Category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                case ItemCategory.CATEGORY_ARMOR:
                case ItemCategory.CATEGORY_ACCESSORY:
                    // A count of zero or less means the stack is gone. It is removed if present,
                    // and the call returns false, the same as for an item that was never owned.
                    if (item.item_count <= 0)
                    {
                        if (ownEquipmentItems.TryGetValue(item.inven_sn, out label_item))
                        {
                            ownEquipmentItems.Remove(item.inven_sn);
                            RemoveAtList(data.Category, label_item);
                        }
                        label_item = null;
                        return false;
                    }
                    // When the serial number is already owned, the new object replaces the stored
                    // one. The old object must come out of the category list before AddAtList
                    // inserts the new one, or the list would hold both.
                    if (ownEquipmentItems.TryGetValue(item.inven_sn, out label_item))
                    {
                        ownEquipmentItems[item.inven_sn] = item;
                        RemoveAtList(data.Category, label_item);
                    }
                    else
                    {
                        ownEquipmentItems.Add(item.inven_sn, item);
                    }
                    // is_new marks the serial number once for IsChangedEquipmentItem to report.
                    // Repeat updates do not add duplicates.
                    if (is_new && !changedEquipmentItems.Contains(item.inven_sn)) changedEquipmentItems.Add(item.inven_sn);
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                case ItemCategory.CATEGORY_SHARD:
                    if (item.item_count <= 0)
                    {
                        if (ownSubsidiaryItems.TryGetValue(item.inven_sn, out label_item))
                        {
                            ownSubsidiaryItems.Remove(item.inven_sn);
                            RemoveAtList(data.Category, label_item);
                        }
                        label_item = null;
                        return false;
                    }
                    if (ownSubsidiaryItems.TryGetValue(item.inven_sn, out label_item))
                    {
                        ownSubsidiaryItems[item.inven_sn] = item;
                        RemoveAtList(data.Category, label_item);
                    }
                    else
                    {
                        ownSubsidiaryItems.Add(item.inven_sn, item);
                    }
                    if (is_new && !changedSubsidiaryItems.Contains(item.inven_sn)) changedSubsidiaryItems.Add(item.inven_sn);
                    break;
            }
            // Runs for both replaced and newly added items, so each owned entry appears exactly
            // once in its category list.
            AddAtList(data.Category, item, sort);

            // The warning only applies to stackable items (MaxCount above 1), and only the camp,
            // guild and game scenes show a toast. In other scenes it is silent.
            if (max_warning && data.MaxCount > 1 && item.item_count > data.MaxCount)
            {
                if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                {
                    CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("EXCESSITEMMAXCOUNT"), Util.LocalizedNameString(data.Localize)));
                }
                else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                {
                    PlayerHUD.Instance.AddToast(string.Format(Util.LocalizedContentsString("EXCESSITEMMAXCOUNT"), Util.LocalizedNameString(data.Localize)));
                }
            }

            // The clamp runs after the item was inserted and sorted and applies whether or not a
            // warning was shown. A count of 120 with MaxCount 99 is stored as 99.
            if (item.item_count > data.MaxCount) item.item_count = data.MaxCount;

            // An equipment item that arrives already equipped is put into the default set at the
            // slot for its Type, keeping that set in line with server state.
            if (data.Category != ItemCategory.CATEGORY_EXPENDABLE && data.Category != ItemCategory.CATEGORY_SHARD && item.item_state == 1)
            {
                equippedItems.ChangeSet(Util.GetEquipSlot(data.Type), item);
            }

            return true;
        }

        /// <summary>
        /// 아이템 정보 추가
        /// </summary>
        /// <param name="item">추가할 아이템 정보</param>
        /// <returns>추가 여부</returns>
        public bool AddItem(InventoryData item, bool sort = true)
        {
            if (item == null || item.item_index == 0) return false;
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            if (data == null) return false;

            // A count of zero or less, or a non-stacking item, goes straight to SetItem, which
            // removes or replaces the entry by serial number.
            if (item.get_item_count <= 0)
            {
                return SetItem(item, true, true, sort);
            }
            if (data.MaxCount == 1)
            {
                return SetItem(item, true, true, sort);
            }            

            InventoryData label_item = null;
            switch (data.Category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                case ItemCategory.CATEGORY_ARMOR:
                case ItemCategory.CATEGORY_ACCESSORY:
                    // For an equipment entry that already exists, the incoming item_count replaces
                    // the stored count instead of being added to it.
                    if (ownEquipmentItems.TryGetValue(item.inven_sn, out label_item))
                    {
                        // The entry is taken out of its list before its count changes and is put
                        // back afterwards, so sorting sees the updated values.
                        RemoveAtList(data.Category, label_item);
                        label_item.item_count = item.item_count;
                        if (!changedEquipmentItems.Contains(label_item.inven_sn)) changedEquipmentItems.Add(label_item.inven_sn);
                        if (label_item.item_count > data.MaxCount)
                        {
                            if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                            {
                                CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("EXCESSITEMMAXCOUNT"), Util.LocalizedNameString(data.Localize)));
                            }
                            else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                            {
                                PlayerHUD.Instance.AddToast(string.Format(Util.LocalizedContentsString("EXCESSITEMMAXCOUNT"), Util.LocalizedNameString(data.Localize)));
                            }
                            label_item.item_count = data.MaxCount;
                        }
                        AddAtList(data.Category, label_item, sort);
                    }
                    else
                    {
                        // A new equipment serial number is stored through SetItem, which adds it,
                        // marks it changed and applies the clamp.
                        return SetItem(item, true, true, sort);
                    }
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                case ItemCategory.CATEGORY_SHARD:
                    if (ownSubsidiaryItems.TryGetValue(item.inven_sn, out label_item))
                    {
                        RemoveAtList(data.Category, label_item);
                        // Subsidiary stacks accumulate. With 95 held, 10 received and MaxCount 99,
                        // the total is 105, so a toast is shown and the count is clamped to 99.
                        label_item.item_count += item.get_item_count;
                        if (!changedSubsidiaryItems.Contains(label_item.inven_sn)) changedSubsidiaryItems.Add(label_item.inven_sn);
                        if (label_item.item_count > data.MaxCount)
                        {
                            if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Guild)
                            {
                                CampMgr.Instance.AddToast(string.Format(Util.LocalizedContentsString("EXCESSITEMMAXCOUNT"), Util.LocalizedNameString(data.Localize)));
                            }
                            else if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                            {
                                PlayerHUD.Instance.AddToast(string.Format(Util.LocalizedContentsString("EXCESSITEMMAXCOUNT"), Util.LocalizedNameString(data.Localize)));
                            }
                            label_item.item_count = data.MaxCount;
                        }
                        AddAtList(data.Category, label_item, sort);
                    }
                    else
                    {
                        // For a new stack, the received amount becomes the stored count before
                        // SetItem inserts it.
                        item.item_count = item.get_item_count;
                        return SetItem(item, true, true, sort);
                    }
                    break;
            }
            // Reached only after an existing entry was updated in place. The stored object stays
            // the same, and the incoming item object is not kept.
            return true;
        }

        /// <summary>
        /// Removes by reference, so the exact object stored in the list must be passed. Other
        /// categories are ignored.
        /// </summary>
        private void RemoveAtList(ItemCategory category, InventoryData item)
        {
            switch (category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                    weapons.Remove(item);
                    break;
                case ItemCategory.CATEGORY_ARMOR:
                    armors.Remove(item);
                    break;
                case ItemCategory.CATEGORY_ACCESSORY:
                    accessories.Remove(item);
                    break;
                case ItemCategory.CATEGORY_SHARD:
                    shards.Remove(item);
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                    expendables.Remove(item);
                    break;
            }
        }

        /// <summary>
        /// Appends and, when sort is true, re-sorts the whole category list. Passing false lets
        /// bulk callers sort once with SortAll.
        /// </summary>
        private void AddAtList(ItemCategory category, InventoryData item, bool sort)
        {
            switch (category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                    weapons.Add(item);
                    if (sort) Sort(weapons);
                    break;
                case ItemCategory.CATEGORY_ARMOR:
                    armors.Add(item);
                    if (sort) Sort(armors);
                    break;
                case ItemCategory.CATEGORY_ACCESSORY:
                    accessories.Add(item);
                    if (sort) Sort(accessories);
                    break;
                case ItemCategory.CATEGORY_SHARD:
                    shards.Add(item);
                    if (sort) Sort(shards);
                    break;
                case ItemCategory.CATEGORY_EXPENDABLE:
                    expendables.Add(item);
                    if (sort) Sort(expendables);
                    break;
            }
        }

        private void Sort(List<InventoryData> list)
        {
            // List.Sort is not stable, so items that compare equal on every SortByGrade key may
            // change places between sorts.
            list.Sort(new SortByGrade());
        }

        private void SortAll()
        {
            // Sorts all five category lists, each independently.
            Sort(weapons);
            Sort(armors);
            Sort(accessories);
            Sort(shards);
            Sort(expendables);
        }

        #endregion

        /// <summary>
        /// 프리셋 갯수 갱신
        /// </summary>
        /// <param name="count">갱신할 프리셋 갯수</param>
        public void SetPreset(int count)
        {
            ItemSet[] preset_data = null;
            // Loads saved presets under a fixed key. preset_data stays null when nothing was
            // loaded, and then every slot gets a fresh empty set.
            SaveDataMgr.LoadUserArrayData("?tag=ITEMPRESET", out preset_data);
            // The array is rebuilt only when the count grows. Saved sets fill the first slots and
            // the rest are named "NEW " with their one-based position. For example, with 2 saved
            // sets and a count of 3, slot 2 becomes "NEW 3". A smaller count keeps the existing
            // array.
            if (PresetCount < count)
            {
                itemPreset = new ItemSet[count];
                if (preset_data != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (preset_data.Length > i)
                        {
                            itemPreset[i] = preset_data[i];
                        }
                        else
                        {
                            itemPreset[i] = new ItemSet("NEW " + (i + 1), new List<InventoryData>());
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        itemPreset[i] = new ItemSet("NEW " + (i + 1), new List<InventoryData>());
                    }
                }
            }
            // Always records the requested count, even when the array was left at a larger length.
            preset_count = count;
        }

        /// <summary>
        /// 선택한 프리셋 아이템 장착
        /// </summary>
        public void EquipItemByPreset()
        {
            // Does nothing when no valid preset is selected.
            ItemSet set = ItemPreset;
            if (set != null)
            {
                List<InventoryData> items = set.GetItems();
                int count = items.Count;
                for (int i = 0; i < count; i++)
                {
                    // Equips by serial number, so preset items no longer owned are skipped by
                    // EquipItem. Each call may re-sort its category list.
                    EquipItem(items[i].inven_sn);
                }
            }
        }

        /// <summary>
        /// 선택한 프리셋에 장착 아이템 정보 리스트 설정
        /// </summary>
        public void SetPresetByEquippedItems()
        {
            if (itemPreset != null && preset >= 0 && preset < itemPreset.Length)
            {
                ItemSet set = itemPreset[preset];
                // Copies the default equipped set into the chosen preset.
                set.ChangeAll(equippedItems.GetItems());
            }
            // Saves even when no preset is selected, writing whatever the preset array currently
            // holds.
            SaveItemSet();
        }

        public void ChangePreset(InventoryData item)
        {
            if (itemPreset != null && preset >= 0 && preset < itemPreset.Length)
            {
                ItemSet set = itemPreset[preset];
                // Places the item in the preset slot for its Type. The item's index must resolve
                // in the item table.
                SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
                set.ChangeSet(Util.GetEquipSlot(data.Type), item);
            }
            SaveItemSet();
        }

        /// <summary>
        /// 프리셋 정보 저장
        /// </summary>
        public void SaveItemSet()
        {
            // Writes the whole preset array under the same key SetPreset reads, then saves user
            // data to storage.
            SaveDataMgr.WriteUserData("?tag=ITEMPRESET", itemPreset);
            SaveDataMgr.SaveUserData();
        }

        /// <summary>
        /// 보유 중인 아이템 정보 조회
        /// </summary>
        /// <returns>보유 중인 아이템 정보</returns>
        public InventoryData FindItem(int index, long sn)
        {
            // The table lookup picks the dictionary, so the index and the serial number must refer
            // to the same item. The index must exist in the table.
            SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(index);
            switch (data.Category)
            {
                case ItemCategory.CATEGORY_WEAPON:
                case ItemCategory.CATEGORY_ARMOR:
                case ItemCategory.CATEGORY_ACCESSORY:
                    return FindEquipmentItem(sn);
                case ItemCategory.CATEGORY_SHARD:
                case ItemCategory.CATEGORY_EXPENDABLE:
                    return FindSubsidaryItem(sn);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 보유 중인 아이템 정보 조회
        /// </summary>
        /// <returns>보유 중인 아이템 정보</returns>
        public InventoryData FindEquipmentItem(long sn)
        {
            // Returns the stored object itself, so changes made by the caller affect the inventory
            // directly.
            if (ownEquipmentItems.ContainsKey(sn)) return ownEquipmentItems[sn];
            return null;
        }

        public InventoryData FindSubsidaryItem(long sn)
        {
            if (ownSubsidiaryItems.ContainsKey(sn)) return ownSubsidiaryItems[sn];
            return null;
        }

        /// <summary>
        /// 프리셋 정보 조회
        /// </summary>
        /// <param name="slot">프리셋 슬롯 정보</param>
        /// <returns>프리셋 정보</returns>
        public ItemSet GetPreset(int slot)
        {
            // The caller must pass an index within the preset array.
            return itemPreset[slot];
        }

        public bool IsChangedEquipmentItem(long sn)
        {
            // Reading the flag also clears it, so only the first call after a change returns true
            // for a given serial number.
            if (changedEquipmentItems.Contains(sn))
            {
                changedEquipmentItems.Remove(sn);
                return true;
            }
            return false;
        }

        public bool IsChangedSubsidiaryItem(long sn)
        {
            if (changedSubsidiaryItems.Contains(sn))
            {
                changedSubsidiaryItems.Remove(sn);
                return true;
            }
            return false;
        }

        #region Field
        /// <summary>
        /// Key into the inventory slot table, used only by SetInvenSlot.
        /// </summary>
        int inven_index = 0;
        SDataInventorySlot inven_slot = null;
        /// <summary>
        /// Owned weapons, armor and accessories by serial number. Each value is also held in
        /// exactly one of weapons, armors or accessories.
        /// </summary>
        Dictionary<long, InventoryData> ownEquipmentItems = new Dictionary<long, InventoryData>();
        /// <summary>
        /// Owned shards and expendables by serial number, mirrored in shards or expendables.
        /// </summary>
        Dictionary<long, InventoryData> ownSubsidiaryItems = new Dictionary<long, InventoryData>();
        /// <summary>
        /// Sorted views used for listing and grade queries. Only AddAtList, RemoveAtList and the
        /// clear methods change them, keeping them in step with the dictionaries.
        /// </summary>
        List<InventoryData> weapons = new List<InventoryData>();
        List<InventoryData> armors = new List<InventoryData>();
        List<InventoryData> accessories = new List<InventoryData>();
        List<InventoryData> shards = new List<InventoryData>();
        List<InventoryData> expendables = new List<InventoryData>();

        /// <summary>
        /// Serial numbers added or updated since they were last queried. SetItem and AddItem add
        /// them, and IsChangedEquipmentItem or IsChangedSubsidiaryItem remove them on read.
        /// </summary>
        List<long> changedEquipmentItems = new List<long>();
        List<long> changedSubsidiaryItems = new List<long>();

        /// <summary>
        /// Count requested by SetPreset, reported through PresetCount.
        /// </summary>
        int preset_count = 0;
        /// <summary>
        /// Default equipped set. It stays null until InitInventory creates it.
        /// </summary>
        ItemSet equippedItems = null;
        /// <summary>
        /// Saved presets loaded by SetPreset and written back by SaveItemSet. It stays null until
        /// SetPreset grows it.
        /// </summary>
        ItemSet[] itemPreset = null;
        #endregion
    }
}
