/*
 * Drives the inventory screen's item actions: selecting an item, selling, equipping, locking,
 * opening boxes, using items, and opening the upgrade, enchant, compose, bonus-reset, bonus-skill
 * and transcendence sub-panels. The selected item is held in curItem, and most actions read it,
 * hide the main panel, show a confirm panel and register a matching Close method with CampMgr.
 * Each Close method restores the main panel, resets the active inventory tab and usually
 * re-fetches the item by inven_sn before reopening the selector. ViewSection must run first,
 * because it loads the slot, recipe, bonus-passive and transcendence tables that these actions
 * look up and that Clear releases. Server calls go through WebController, and the generic On*
 * handlers refresh the view when a response arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BMNet;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Networking;

namespace Ire
{
// ------------------------------------------------------------------------------------------------
// Inventory Functions
// ------------------------------------------------------------------------------------------------
    public class Barracks : Section
    {
        /// <summary>
        /// Inventory list tab controller; SetStartTab writes its StartTab so the list reopens on
        /// the tab that matches an item's category.
        /// </summary>
        public TabController tabController;

        /// <summary>
        /// Side tab controller whose current control decides what SetInformation and OnEquipItem
        /// refresh.
        /// </summary>
        public TabController infoTabController;

        public InventoryItemInformation item_info;

        public AppraiseRewardConfirm appraise_confirm;

        public UpgradeConfirm upgrade;

        public EnchantConfirm enchant;

        public SellConfirm sell;

        public DisassembleConfirm disassemble;

        public ComposeConfirm compose;

        public BonusResetConfirm bonusreset;

        public UpgradeBonusSkillConfirm upgradeskill;

        public TranscendenceConfirm transcendence;

        public GetEXPConfirm getexp;

        /// <summary>
        /// NPC artwork for the upgrade selector, loaded in UpgradeSelect and unloaded in
        /// CloseUpgradeSelect.
        /// </summary>
        public dfTextureSprite weyland;

        public dfTextureSprite hammer;

        public dfControl upgradeItem;

        public dfButton upgradeButton;

        public dfButton composeButton;

        public dfButton enchantButton;

        public dfButton polishingButton;

        public dfButton transcendenceButton;

        /// <summary>
        /// Selector panel that holds the upgrade, compose, enchant, polishing and transcendence
        /// buttons for curItem.
        /// </summary>
        public dfPanel upgrade_selector;

        public dfPanel upgrade_panel;

        public dfPanel enchant_panel;

        public dfPanel sell_panel;

        public dfPanel disassemble_panel;

        public dfPanel compose_panel;

        public dfPanel bonusreset_panel;

        public dfPanel upgradeskill_panel;

        public dfPanel transcendence_panel;

        /// <summary>
        /// Shows inventory count against capacity, turned red while the inventory is full.
        /// </summary>
        public dfLabel limit_inven;

        public dfLabel limit_preset;

        /// <summary>
        /// Inventory tab currently shown; SetTabControl sets it and Clear nulls it, and most close
        /// handlers call its Reset to rebuild the list.
        /// </summary>
        InventoryTabControl tab_control;
        /// <summary>
        /// Item that the current action works on; null while nothing is selected, and replaced by a
        /// fresh inventory lookup after operations that change the item.
        /// </summary>
        InventoryData curItem;

        /// <summary>
        /// Preset index chosen through SelectItemSetTab; -1 means no preset, which is what IsPreset
        /// tests.
        /// </summary>
        int selected_preset = -1;

        /// <summary>
        /// List filter; the cast value -1 stands for "all items" and is the starting and
        /// wrap-around point of the filter cycle.
        /// </summary>
        ItemType itemType = (ItemType)(-1);

        public InventoryData CurItem { get { return curItem; } }

        public bool IsPreset { get { return selected_preset != -1; } }

        public ItemType ItemType { get { return itemType; } }

        public dfLabel filter;

        /// <summary>
        /// Starts with the item information panel closed so no stale item is shown before one is
        /// selected.
        /// </summary>
        void Start()
        {
            item_info.Close();
        }

        /// <summary>
        /// Set from the tutorial index in Init and forced to true by NextTutorial.
        /// </summary>
        bool is_tutorial;
        public bool Is_Tutorial
        {
            get
            {
                return is_tutorial;
            }
            set
            {
                is_tutorial = value;
            }
        }

        /// <summary>
        /// Runs when the section opens: works out tutorial state, picks the starting tab for some
        /// tutorial steps, re-enables closing (turned off in ViewSection while data loads) and
        /// fills the two capacity labels.
        /// </summary>
        protected override void Init()
        {
            // Tutorial mode is on only when the current tutorial index equals one of these listed
            // values.
            is_tutorial = CampMgr.Instance.Tutorial_Index == 187010 ||
                          CampMgr.Instance.Tutorial_Index == 187070 ||
                          CampMgr.Instance.Tutorial_Index == 187110 ||
                          CampMgr.Instance.Tutorial_Index == 187173 ||
                          CampMgr.Instance.Tutorial_Index == 187263 ||
                          CampMgr.Instance.Tutorial_Index == 187420 ||
                          CampMgr.Instance.Tutorial_Index == 187441 ||
                          CampMgr.Instance.Tutorial_Index == 187442;

            // Only three of the tutorial indices force a start tab; the others keep whatever tab
            // the controller already holds.
            if (CampMgr.Instance.Tutorial_Index == 187173)
            {
                SetStartTab(ItemCategory.Armor);
            }
            else if (CampMgr.Instance.Tutorial_Index == 187441)
            {
                SetStartTab(ItemCategory.Skin);
            }
            else if (CampMgr.Instance.Tutorial_Index == 187442)
            {
                // For this step the weapon tab is used only when the grade query with arguments 21
                // and 100 returns at least one weapon; otherwise it falls back to the armor tab.
                if (Player.Instance.InvenMgr.GetOwnItemsByCategoryWithGrade(21, 100, ItemCategory.Weapon).Count > 0)
                {
                    SetStartTab(ItemCategory.Weapon);
                }
                else
                {
                    SetStartTab(ItemCategory.Armor);
                }
            }

            // Closing is re-enabled before base.Init runs.
            CampMgr.Instance.EnableClose(true);
            base.Init();

            // Same label logic as UpdateLimit: red while the inventory is at its maximum.
            if (Player.Instance.InvenMgr.IsMax)
                limit_inven.Color = Color.red;
            else
                limit_inven.Color = Color.white;

            // The HAVEITEMS text is a format string filled with the current count and the maximum,
            // e.g. "{0}/{1}" with 40 and 60 gives "40/60".
            limit_inven.Text = string.Format(Util.LocalizedContentsString("HAVEITEMS"), Player.Instance.InvenMgr.InventoryCount, Player.Instance.InvenMgr.MaxInventory);
            limit_preset.Text = string.Format(Util.LocalizedContentsString("HAVEPRESETS"), Player.Instance.InvenMgr.PresetCount);
        }

        public void Reset()
        {
            SetInformation();
        }

        /// <summary>
        /// Resets the filter to "all items" only when a different tab control is passed in, so
        /// re-selecting the same tab keeps the chosen filter.
        /// </summary>
        public void SetTabControl(InventoryTabControl tabcontrol)
        {
            if (tab_control != tabcontrol)
            {
                tab_control = tabcontrol;
                itemType = (ItemType)(-1);
                filter.Text = Util.LocalizedNameString("ALLITEMS");
            }
        }

        /// <summary>
        /// Stores the preset that ChangePreset will later write into the inventory manager.
        /// </summary>
        public void SelectItemSetTab(int selected)
        {
            selected_preset = selected;
        }

        /// <summary>
        /// Tears the section down: hides and clears every sub-panel, drops the selected item and
        /// tab, and frees the tables loaded by LoadInventoryData.
        /// </summary>
        protected override void Clear()
        {
            upgrade_selector.IsVisible = false;
            sell_panel.IsVisible = false;
            sell.Clear();
            enchant_panel.IsVisible = false;
            enchant.Clear();
            upgrade_panel.IsVisible = false;
            upgrade.Clear();
            disassemble_panel.IsVisible = false;
            disassemble.Clear();
            compose_panel.IsVisible = false;
            compose.Clear();
            bonusreset_panel.IsVisible = false;
            bonusreset.Clear();
            upgradeskill_panel.IsVisible = false;
            upgradeskill.Clear();
            transcendence_panel.IsVisible = false;
            transcendence.Clear();

            // tab_control and curItem are nulled here, so any handler that runs after Clear and
            // touches them needs a new selection first.
            item_info.Close();

            tab_control = null;
            curItem = null;

            // These five managers are the ones filled in LoadInventoryData, so ViewSection must
            // load them again before the next use.
            SystemDataMgr.Instance.PresetSlotMgr.Clear();
            SystemDataMgr.Instance.InvenSlotMgr.Clear();
            SystemDataMgr.Instance.RecipeMgr.Clear();
            SystemDataMgr.Instance.UpgradeBonusPassiveMgr.Clear();
            SystemDataMgr.Instance.TranscendenceMgr.Clear();

            // Restores the camp scene's spawned objects when leaving the inventory.
            CampMgr.Instance.Spawn();

            // The unlocked recipe list is emptied and set to null so it can be built again on the
            // next visit.
            if (Player.Instance.unlocked_recipes != null)
            {
                Player.Instance.unlocked_recipes.Clear();
                Player.Instance.unlocked_recipes = null;
            }
        }

        /// <summary>
        /// Opens the information panel for any info object, but curItem is set only when info is an
        /// InventoryData; other types leave curItem null while the panel still shows them.
        /// </summary>
        public void SelectItem<T>(T info)
        {
            curItem = info as InventoryData;
			item_info.Open<T>(info);
            // The camp close button now closes the item panel instead of the whole section.
            CampMgr.Instance.SetCloseAction(CloseItemInfo);
            SetInformation();
        }

        /// <summary>
        /// Closes the item panel and hands the close button back to its default; in a tutorial it
        /// also moves to the next overlay.
        /// </summary>
        public void CloseItemInfo()
        {
            ClearItemInfo();

            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }

            CampMgr.Instance.SetCloseAction(null);
        }

        public void ClearItemInfo()
        {
            curItem = null;
            SetInformation();
            item_info.Close();
        }

        /// <summary>
        /// Opens the sell panel for curItem, hiding the main panel and keeping the list on the
        /// current tab's category.
        /// </summary>
        public void SellItem()
        {
            item_info.Close();
            sell.SetSellData(curItem);
            // panel is the main section panel from the base class; it stays hidden until CloseSell
            // shows it again.
            panel.IsVisible = false;
            sell_panel.IsVisible = true;
            SetStartTab(tab_control.itemCategory);
            CampMgr.Instance.SetCloseAction(CloseSell);
        }

        /// <summary>
        /// Undoes SellItem and rebuilds the list and capacity label, since selling changes the
        /// inventory count.
        /// </summary>
        public void CloseSell()
        {
            sell.Clear();
            panel.IsVisible = true;
            sell_panel.IsVisible = false;
            tab_control.Reset();
            Reset();
            UpdateLimit();
            CampMgr.Instance.SetCloseAction(null);

            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }
        }

        /// <summary>
        /// Applies curItem to the chosen preset by setting the inventory manager's preset index
        /// only for the duration of the ChangePreset call.
        /// </summary>
        public void ChangePreset()
        {
            item_info.Close();
            Player.Instance.InvenMgr.preset = selected_preset;
            Player.Instance.InvenMgr.ChangePreset(curItem);
            // Put back to -1 right after the call so later inventory actions do not target the
            // preset.
            Player.Instance.InvenMgr.preset = -1;
            Reset();
            CampMgr.Instance.SetCloseAction(null);
        }

        /// <summary>
        /// Offers to buy the next inventory slot tier, shown with the current and next slot counts
        /// and the gold and gem prices.
        /// </summary>
        public void AddSlot()
        {
            var invenSlot = Player.Instance.InvenMgr.InvenSlot;
            // The next tier is looked up by the current tier number plus one; when none exists no
            // popup appears, which is how the maximum size is handled.
            var next = SystemDataMgr.Instance.InvenSlotMgr.Find(invenSlot.Num + 1);

            if (next != null)
            {
                var popup = PopupMgr.AddPopup(PopupType.USEGOLDGEM, OnAddSlot);
                var data = SystemDataMgr.Instance.LocalizeMgr.Find("ADDSLOT");
                // The popup gets four strings: title, formatted contents, the gold price line and
                // the gem price line, with both prices taken from the current tier.
                popup.SetData(new string[]
                {
                    data.Name,
                    string.Format(data.Contents,
                        invenSlot.SlotCount,
                        next.SlotCount),
                    Util.AppendString(Util.SpriteMarkup("Icon_Gold"),
                        Util.ConvertNumberForm(invenSlot.GoldPrice)),
                    Util.AppendString(Util.SpriteMarkup("Icon_Gem"),
                        Util.ConvertNumberForm(invenSlot.GemPrice))
                });
            }
        }

        /// <summary>
        /// Popup callback: true pays with gold and false pays with gem, and each currency is
        /// checked against its price before the request is sent.
        /// </summary>
        void OnAddSlot(bool is_ok)
        {
            var invenSlot = Player.Instance.InvenMgr.InvenSlot;

            if (is_ok)
            {
                // When the balance is too low only a toast is shown and no request is sent.
                if (Player.Instance.Gold < invenSlot.GoldPrice)
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
                else
                    WebController.Instance.AddInventorySlot(Player.Instance.InvenMgr.InvenSlot.Num, TradeType.Gold, OnAddSlot);
            }
            else
            {
                // The false answer is treated as the gem choice, so the gem balance is checked
                // here.
                if (Player.Instance.Gem < invenSlot.GemPrice)
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                else
                    WebController.Instance.AddInventorySlot(Player.Instance.InvenMgr.InvenSlot.Num, TradeType.Gem, OnAddSlot);
            }
        }

        /// <summary>
        /// Server response for an added slot: refreshes the capacity label colour and text and
        /// plays the add-slot effect on the label.
        /// </summary>
        void OnAddSlot<T>(T data)
        {
            if (Player.Instance.InvenMgr.IsMax)
                this.limit_inven.Color = Color.red;
            else
                this.limit_inven.Color = Color.white;

            Util.PlayParticle("Particle/UI/UI_Add_Inventory_01", this.limit_inven.CachedTransform);

            this.limit_inven.Text = string.Format(Util.LocalizedContentsString("HAVEITEMS"), Player.Instance.InvenMgr.InventoryCount, Player.Instance.InvenMgr.MaxInventory);
        }

        /// <summary>
        /// Called after a preset has been added elsewhere: plays the effect, updates the preset
        /// count label and refreshes the side tab.
        /// </summary>
        public void OnAddPreset()
        {
            Util.PlayParticle("Particle/UI/UI_Add_ItemSet_01", this.limit_preset.CachedTransform);
            this.limit_preset.Text = string.Format(Util.LocalizedContentsString("HAVEPRESETS"), Player.Instance.InvenMgr.PresetCount);
            SetInformation();
        }

        /// <summary>
        /// Opens the selector for curItem: shows the NPC artwork, fills the item summary controls
        /// and enables each action button from the item's table data.
        /// </summary>
        public void UpgradeSelect()
        {
            var item = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);

            item_info.Close();
            upgrade_selector.IsVisible = true;
            weyland.Texture = ResourcesMgr.LoadResource("UI/NPC/NPC_Weyland") as Texture2D;
            hammer.Texture = ResourcesMgr.LoadResource("UI/NPC/NPC_Weyland_Hammer") as Texture2D;

            // The grade colour is shared by the name and grade labels.
            Color32 itemColor = Util.GetItemGradeColor(item.Grade);

            // Child controls are matched by their GameObject name, so renaming one in the scene
            // leaves it unfilled.
            for (var i = 0; i < upgradeItem.Controls.Count; i++)
            {
                var control = upgradeItem.Controls[i];

                switch (control.name)
                {
                    case "Name":
                        var title = control as dfLabel;
                        title.Text = Util.LocalizedNameString(item.Localize);
                        title.Color = itemColor;
                        break;
                    case "Icon":
                        var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);

                        var icon = control as dfSprite;
                        icon.SpriteName = itemData.IconName;
                        break;
                    case "IconBack":
                        var frame = control as dfSprite;
                        frame.SpriteName = Util.GetItemRarityFrame(item.Rarity);
                        break;
                    case "Grade":
                        var grade = control as dfLabel;
                        grade.Text = Util.GetItemGradeString(item.Grade, curItem.transcendence_level);
                        grade.Color = itemColor;
                        break;
                    // The step label only appears for weapons and armor and is hidden for every
                    // other category.
                    case "Step":
                        if (item.Category == ItemCategory.Weapon || item.Category == ItemCategory.Armor)
                        {
                            control.IsVisible = true;
                            var step = control as dfLabel;
                            step.Text = Util.GetItemGradeStep(item.Step);
                        }
                        else
                        {
                            control.IsVisible = false;
                        }
                        break;
                }
            }

            // Enchanting is offered only for weapon, armor and supplies items.
            enchantButton.IsEnabled = item.Category == ItemCategory.Weapon || item.Category == ItemCategory.Armor || item.Category == ItemCategory.Supplies;
            // Each button mirrors the check done by its action method: a nonzero upgrade index, a
            // positive compose value and, below, a nonzero bonus reset value.
            upgradeButton.IsEnabled = item.UpgradeIndex != 0;
            composeButton.IsEnabled = item.Compose > 0;

            // An alternate compose text is used only when the sub group is "Dungeon" or "Quest"
            // and the grade is exactly 30; e.g. a Quest item of grade 25 gets the normal
            // COMPOSEMENU text.
            var localize = (item.SubGroup.Equals("Dungeon") || item.SubGroup.Equals("Quest")) && item.Grade == 30 ?SystemDataMgr.Instance.LocalizeMgr.Find("OTHERWORLDLYCOMPOSEMENU") :
                SystemDataMgr.Instance.LocalizeMgr.Find("COMPOSEMENU");
            composeButton.Text = localize.Name;
            // The first child of the compose button is expected to be the label that holds the
            // disabled-state text.
            var disablelabel = composeButton.Controls[0] as dfLabel;
            disablelabel.Text = localize.Contents;
            polishingButton.IsEnabled = item.BonusReset != 0;
            // Transcendence needs a nonzero transcendence index and a table entry for the item's
            // current level with nonzero Exp; TranscendenceItem repeats the same test.
            transcendenceButton.IsEnabled = (item.TranscendenceIndex != 0) && (SystemDataMgr.Instance.TranscendenceMgr.Find(item.TranscendenceIndex, curItem.transcendence_level).Exp != 0);

            // Both the close button and the escape key return from the selector through
            // CloseUpgradeSelect.
            CampMgr.Instance.SetCloseAction(CloseUpgradeSelect);
            CampMgr.Instance.Escape = CloseUpgradeSelect;

            if (CampMgr.Instance.IsTutorial)
                CampMgr.Instance.NextTutorialOverlay();
        }
        
        /// <summary>
        /// Leaves the selector, reopens the information panel with the inventory copy of the item
        /// and releases the two NPC textures.
        /// </summary>
        void CloseUpgradeSelect()
        {
            upgrade_selector.IsVisible = false;
            // The item is found again by index and serial so the panel shows current data rather
            // than the object held in curItem.
            SelectItem(Player.Instance.InvenMgr.FindItem(curItem.item_index, curItem.inven_sn));

            ResourcesMgr.UnLoadResource("UI/NPC/NPC_Weyland");
            ResourcesMgr.UnLoadResource("UI/NPC/NPC_Weyland_Hammer");
        }

        /// <summary>
        /// Opens the upgrade panel when the item has an upgrade index; otherwise a toast says the
        /// item is fully upgraded.
        /// </summary>
        public void UpgradeItem()
        {
            var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);

            if (itemData.UpgradeIndex != 0)
            {
                upgrade_selector.IsVisible = false;
                item_info.Close();
                upgrade.SetUpgradeData(CurItem);
                panel.IsVisible = false;
                upgrade_panel.IsVisible = true;
                SetStartTab(itemData.Category);
                CampMgr.Instance.SetCloseAction(CloseUpgrade);
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("FULLUPGRADE"));
            }
        }

        /// <summary>
        /// Closes the upgrade panel and returns to the selector with fresh item data.
        /// </summary>
        public void CloseUpgrade()
        {
            // The old reference is kept only for its inven_sn, because the upgrade may have
            // replaced the inventory object.
            var before = curItem;
            upgrade.Clear();
            panel.IsVisible = true;
            upgrade_panel.IsVisible = false;
            tab_control.Reset();

            curItem = Player.Instance.InvenMgr.FindEquipmentItem(before.inven_sn);
            UpgradeSelect();
            UpdateLimit();
        }

        /// <summary>
        /// Enchanting needs sockets already on the item or a positive shard slot limit in its table
        /// data; with neither a NOSLOT toast is shown.
        /// </summary>
        public void EnchantItem()
        {
            var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);

            if (curItem.items_socket.Count > 0 || itemData.LimitShardSlot > 0)
            {
                upgrade_selector.IsVisible = false;
                item_info.Close();
                // The enchant panel is initialised before its data is set.
                enchant.Init();
                enchant.SetEnchantData(CurItem);
                panel.IsVisible = false;
                enchant_panel.IsVisible = true;
                SetStartTab(itemData.Category);
                CampMgr.Instance.SetCloseAction(CloseEnchant);
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOSLOT"));
            }
        }

        /// <summary>
        /// Same return path as CloseUpgrade: re-fetch by inven_sn, reopen the selector, refresh the
        /// capacity label.
        /// </summary>
        public void CloseEnchant()
        {
            var before = curItem;
            panel.IsVisible = true;
            enchant_panel.IsVisible = false;
            enchant.Clear();
            tab_control.Reset();

            curItem = Player.Instance.InvenMgr.FindEquipmentItem(before.inven_sn);
            UpgradeSelect();
            UpdateLimit();
        }

        /// <summary>
        /// Sends an equip request for curItem; nothing happens when no item is selected.
        /// </summary>
        public void EquipItem()
        {
            if (curItem != null)
            {
                WebController.Instance.ChangeItem(curItem, OnEquipItem);
            }
        }

        /// <summary>
        /// Equip response: when the preview tab is open, both the preview model and the camp model
        /// are despawned before the list is rebuilt.
        /// </summary>
        void OnEquipItem<T>(T data)
        {
            var tab = infoTabController.CurControl;

            if (tab != null)
            {
                var type = tab.GetType();

                // GetType is compared exactly, so a subclass of the preview tab does not take this
                // path.
                if (type == typeof(InventoryPreviewTabControl))
                {
                    var preview = tab as InventoryPreviewTabControl;

                    preview.Despawn();
                    CampMgr.Instance.Despawn();
                }
            }

            tab_control.Reset();
            curItem = null;
            SetInformation();
            item_info.Close();
            CampMgr.Instance.SetCloseAction(null);
        }

        /// <summary>
        /// Sends a lock toggle request for curItem.
        /// </summary>
        public void ChangeLockState()
        {
            if (curItem != null)
            {
                WebController.Instance.LockItem(curItem, OnChangeLockState);
            }
        }

        /// <summary>
        /// The response flips the local lock flag rather than reading a state from the reply, then
        /// the toast reports the new state.
        /// </summary>
        void OnChangeLockState<T>(T data)
        {
            curItem.is_lock = !curItem.is_lock;
            if (curItem.is_lock)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("ITEMLOCK"));
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("ITEMUNLOCK"));
            }
            tab_control.Reset();
            curItem = null;
            item_info.Close();
            CampMgr.Instance.SetCloseAction(null);
        }

        /// <summary>
        /// Opens the disassemble panel for curItem, switching the list to the item's category tab.
        /// </summary>
        public void DisAssembleItem()
        {
            if (curItem != null)
            {
                item_info.Close();
                disassemble.SetDisassembleData(curItem);
                panel.IsVisible = false;
                disassemble_panel.IsVisible = true;
                var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);
                SetStartTab(itemData.Category);
                CampMgr.Instance.SetCloseAction(CloseDisAssembleItem);
            }
        }

        /// <summary>
        /// Returns from disassembly, rebuilding the list and capacity label, since items are
        /// removed, and advancing the tutorial when active.
        /// </summary>
        public void CloseDisAssembleItem()
        {
            disassemble.Clear();
            panel.IsVisible = true;
            disassemble_panel.IsVisible = false;
            tab_control.Reset();
            Reset();
            UpdateLimit();
            CampMgr.Instance.SetCloseAction(null);

            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }
        }

        /// <summary>
        /// Three outcomes: open the compose panel when Compose is positive, say the item is not yet
        /// at max grade while it can still be upgraded, or say it cannot be composed.
        /// </summary>
        public void ComposeItem()
        {
            var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);

            if (itemData.Compose > 0)
            {
                upgrade_selector.IsVisible = false;
                item_info.Close();
                compose.SetComposeConfirm(curItem);
                panel.IsVisible = false;
                compose_panel.IsVisible = true;
                SetStartTab(itemData.Category);
                CampMgr.Instance.SetCloseAction(CloseComposeItem);
            }
            else if (itemData.UpgradeIndex != 0)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("NOTMAXGRADE"));
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANTCOMPOSE"));
            }
        }

        /// <summary>
        /// Returns from composing and tries to find the item again, since composing may consume it.
        /// </summary>
        public void CloseComposeItem()
        {
            var before = curItem;
            compose.Clear();
            compose_panel.IsVisible = false;
            panel.IsVisible = true;
            tab_control.Reset();

            // The category decides which inventory list is searched: weapons, armor and supplies
            // in the equipment list, everything else in the subsidiary list.
            var itemData = SystemDataMgr.Instance.ItemMgr.Find(before.item_index);

            if (itemData.Category == ItemCategory.Weapon || itemData.Category == ItemCategory.Armor ||
                itemData.Category == ItemCategory.Supplies)
            {
                curItem = Player.Instance.InvenMgr.FindEquipmentItem(before.inven_sn);
            }
            else
            {
                curItem = Player.Instance.InvenMgr.FindSubsidaryItem(before.inven_sn);
            }

            // When the item no longer exists the selector is not reopened and the close button
            // goes back to its default.
            if (curItem != null)
                UpgradeSelect();
            else
                CampMgr.Instance.SetCloseAction(null);

            UpdateLimit();
        }

        /// <summary>
        /// Asks to unlock the recipe tied to curItem's compose index; the gem balance is checked
        /// before the popup, and a short balance only shows a toast.
        /// </summary>
        public void UnlockRecipe()
        {
            var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);
            var recipe = SystemDataMgr.Instance.RecipeMgr.Find(itemData.ComposeIndex);

            if (Player.Instance.Gem >= recipe.UnlockPrice)
            {
                var localize = SystemDataMgr.Instance.LocalizeMgr.Find("UNLOCKCONFIRM");
                var popup = PopupMgr.AddPopup(PopupType.TWO, OnUnlockRecipe);
                popup.SetData(
                    localize.Name,
                    string.Format(localize.Contents, Util.LocalizedNameString(itemData.Localize)),
                    Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(recipe.UnlockPrice)));
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
            }
        }

        /// <summary>
        /// On confirmation sends the unlock request for the same compose index.
        /// </summary>
        void OnUnlockRecipe(bool is_ok)
        {
            if (is_ok)
            {
                var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);
                WebController.Instance.UnlockRecipe(itemData.ComposeIndex, OnUnlockRecipe);
            }
        }

        /// <summary>
        /// After the unlock response the compose panel is cleared and ComposeItem runs again so it
        /// reopens with the recipe now unlocked.
        /// </summary>
        void OnUnlockRecipe<T>(T data)
        {
            compose.Clear();
            ComposeItem();
        }

        /// <summary>
        /// Offers to reroll the item's bonus skills: items of grade 15 or below get a low-grade
        /// toast, and items whose MaxSkillCount is 0 cannot change bonus skills.
        /// </summary>
        public void ReforgingItem()
        {
            if (curItem != null)
            {
                var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);
                if (itemData.Grade <= 15)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("LOWGRADEREFORGING"));
                }
                else if (itemData.MaxSkillCount != 0)
                {
                    var localize = SystemDataMgr.Instance.LocalizeMgr.Find("CHANGEBONUSSKILLS");
                    var popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmReforgingItem);
                    // Price is ReforgingSkillPrice times one plus floor(Grade / 5); e.g. price 100
                    // at grade 23 gives 100 + 100 × 4 = 500 gems.
                    popup.SetData(
                        localize.Name,
                        string.Format(localize.Contents, itemData.MinSkillCount, itemData.MaxSkillCount),
                        Util.AppendString(localize.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(itemData.ReforgingSkillPrice + itemData.ReforgingSkillPrice * Mathf.FloorToInt(itemData.Grade / 5f))));
                }
                else
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANNOTCHANGEBONUSSKILL"));
                }
            }
        }

        /// <summary>
        /// Gems are checked only after confirmation, using the same formula as the popup so the
        /// shown and charged amounts match.
        /// </summary>
        void OnConfirmReforgingItem(bool is_ok)
        {
            if (is_ok)
            {
                var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);

                if (Player.Instance.Gem >= itemData.ReforgingSkillPrice + itemData.ReforgingSkillPrice * Mathf.FloorToInt(itemData.Grade / 5f))
                {
                    WebController.Instance.ReforgingItem(curItem.inven_sn, OnReforgeingItem);
                }
                else
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                }
            }
        }

        /// <summary>
        /// Reforge response: takes the changed item from the reply, reopens its panel from the
        /// inventory copy and runs the panel's reforging display.
        /// </summary>
        void OnReforgeingItem<T>(T data)
        {
            item_info.Close();
            upgrade_selector.IsVisible = false;
            // The response is cast to Res_ChangeItemSkill, and its item_info supplies the inven_sn
            // used for the lookup below.
            var item = data as Res_ChangeItemSkill;
            curItem = item.item_info;
            tab_control.Reset();
            SelectItem(Player.Instance.InvenMgr.FindEquipmentItem(curItem.inven_sn));
            // Reforging is called after SelectItem so it acts on the panel opened with the
            // refreshed item.
            item_info.Reforging();
            Reset();
        }

        /// <summary>
        /// Sends an open request for curItem's box by serial and item index.
        /// </summary>
        public void OpenBox()
        {
            if (curItem != null)
            {
                WebController.Instance.OpenBox(curItem.inven_sn, curItem.item_index, OnOpenBox);
            }
        }

        /// <summary>
        /// Box response: shows the reward window, whose close callback depends on whether a
        /// tutorial is running.
        /// </summary>
        void OnOpenBox<T>(T data)
        {
            var item = data as Res_GetIteminBox;

            // In a tutorial the reward closes through NextTutorial and the overlay advances;
            // otherwise the list is rebuilt and closing returns through CloseItemInfo.
            if (CampMgr.Instance.IsTutorial)
            {
                appraise_confirm.Init(Util.LocalizedNameString("REWARD"), item, NextTutorial);
                CampMgr.Instance.NextTutorialOverlay();
            }
            else
            {
                tab_control.Reset();
                appraise_confirm.Init(Util.LocalizedNameString("REWARD"), item, CloseItemInfo);
            }

            UpdateLimit();
        }

        /// <summary>
        /// Use button: the item index 97450 goes to the nickname change, every other usable item
        /// goes to the experience window.
        /// </summary>
        public void ItemUse()
        {
            if (CurItem.item_index == 97450)
            {
                ChangeNickname();
            }
            else
            {
                ViewGetExp();
            }
        }

        /// <summary>
        /// The nickname popup opens only while the player still owns at least one of item 97450.
        /// </summary>
        void ChangeNickname()
        {
            var IndexCount = Player.Instance.InvenMgr.GetOwnItemCount(97450);

            if (IndexCount > 0)
            {
                PopupMgr.AddPopup(PopupType.CHANGENICKNAME, OnChangeNickname);
            }
        }

        /// <summary>
        /// After a confirmed change a one-button popup is shown, and its confirm closes the section
        /// and restarts.
        /// </summary>
        void OnChangeNickname(bool is_ok)
        {
            if (is_ok)
            {
                var localize = SystemDataMgr.Instance.LocalizeMgr.Find("CHANGEDNICKNAMEPOPUP");
                var popup = PopupMgr.AddPopup(PopupType.ONE, OnConfirmRestart);
                popup.SetData(
                    localize.Name,
                    localize.Contents
                    );
            }
        }

        void OnConfirmRestart(bool is_ok)
        {
            if (is_ok)
            {
                CampMgr.Instance.CloseSection();
                CampMgr.Instance.Restart();
            }
        }

        /// <summary>
        /// Closes the item panel and opens the experience window, which calls HideGetExp when done.
        /// </summary>
        void ViewGetExp()
        {
            item_info.Close();
            getexp.Init(HideGetExp);
        }

        /// <summary>
        /// Rebuilds the list and side tab after the experience window closes, since item counts may
        /// have changed.
        /// </summary>
        void HideGetExp()
        {
            tab_control.Reset();
            Reset();
        }

        /// <summary>
        /// Reward close callback in tutorials: clears the item panel, plays the next tutorial
        /// paragraph and releases the close button.
        /// </summary>
        void NextTutorial()
        {
            ClearItemInfo();

            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.PlayTutorialParagraph();
            }

            CampMgr.Instance.SetCloseAction(null);
            // Keeps tutorial mode on even when the Init check on the tutorial index would not.
            is_tutorial = true;
        }

        /// <summary>
        /// Opens the bonus reset panel when BonusReset is positive, otherwise shows a toast.
        /// </summary>
        public void BonusResetItem()
        {
            var itemData = SystemDataMgr.Instance.ItemMgr.Find(CurItem.item_index);

            if (itemData.BonusReset > 0)
            {
                upgrade_selector.IsVisible = false;
                item_info.Close();
                SetStartTab(itemData.Category);
                CampMgr.Instance.SetCloseAction(CloseBonusResetItem);
                panel.IsVisible = false;
                bonusreset_panel.IsVisible = true;
                bonusreset.SetBonusResetConfirm(curItem);
            }
            else
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANTBONUSRESET"));
            }
        }

        /// <summary>
        /// Returns from the bonus reset panel, reopening the selector with the item re-fetched by
        /// inven_sn.
        /// </summary>
        public void CloseBonusResetItem()
        {
            var before = curItem;
            bonusreset.Clear();
            bonusreset_panel.IsVisible = false;
            panel.IsVisible = true;
            tab_control.Reset();

            curItem = Player.Instance.InvenMgr.FindEquipmentItem(before.inven_sn);

            UpgradeSelect();
            Reset();
        }

        /// <summary>
        /// Finds the item's skill whose skill_index equals the numeric value of type, then opens
        /// the upgrade panel only when a bonus passive entry exists for that skill's skill_point.
        /// </summary>
        public void UpgradeBonusSkill(SkillType type)
        {
            SkillData skill = null;

            // The loop stops at the first match, so with duplicate skill indexes only the first is
            // used.
            for (int i = 0; i < CurItem.items_skill.Count; i++)
            {
                SkillData _skill = curItem.items_skill[i];

                if ((int)type == _skill.skill_index)
                {
                    skill = _skill;
                    break;
                }
            }

            var upgradebonus = SystemDataMgr.Instance.UpgradeBonusPassiveMgr.Find(skill.skill_point);

            // No matching table entry means the skill cannot be raised further, and nothing opens.
            if (upgradebonus != null)
            {
                var item = SystemDataMgr.Instance.ItemMgr.Find(CurItem.item_index);

                item_info.Close();
                upgradeskill.SetUpgradeBonusSkillConfirm(CurItem, skill);
                panel.IsVisible = false;
                upgradeskill_panel.IsVisible = true;
                SetStartTab(item.Category);
                CampMgr.Instance.SetCloseAction(CloseUpgradeBonusSkill);
            }
          }

          /// <summary>
          /// Returns from the bonus skill panel to the item information panel rather than to the
          /// selector.
          /// </summary>
          public void CloseUpgradeBonusSkill()
          {
              var before = curItem;
              upgradeskill.Clear();
              upgradeskill_panel.IsVisible = false;
              panel.IsVisible = true;
              tab_control.Reset();
              // The item is fetched again by inven_sn so the panel shows the raised skill.
              SelectItem(Player.Instance.InvenMgr.FindEquipmentItem(before.inven_sn));
              Reset();
          }

          /// <summary>
          /// Opens the transcendence panel using the same two conditions that enable its button in
          /// UpgradeSelect.
          /// </summary>
          public void TranscendenceItem()
          {
              var itemData = SystemDataMgr.Instance.ItemMgr.Find(curItem.item_index);

            if (itemData.TranscendenceIndex != 0 && SystemDataMgr.Instance.TranscendenceMgr.Find(itemData.TranscendenceIndex , curItem.transcendence_level).Exp != 0)
              {
                  upgrade_selector.IsVisible = false;
                  item_info.Close();
                  transcendence.SetUpgradeData(CurItem);
                  panel.IsVisible = false;
                  transcendence_panel.IsVisible = true;
                  SetStartTab(itemData.Category);
                  CampMgr.Instance.SetCloseAction(CloseTranscendenceItem);
              }
              else
              {
                  CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANNOTTRANSCENDENCE"));
              }
          }

          /// <summary>
          /// Returns from transcendence, reopening the selector with the re-fetched item and
          /// refreshing the lists and capacity label.
          /// </summary>
          public void CloseTranscendenceItem()
          {
              var before = curItem;
              transcendence.Clear();
              panel.IsVisible = true;
              transcendence_panel.IsVisible = false;
              tab_control.Reset();

              curItem = Player.Instance.InvenMgr.FindEquipmentItem(before.inven_sn);
              UpgradeSelect();
              Reset();
              UpdateLimit();
          }

          /// <summary>
          /// Refreshes whichever side tab is active so it matches curItem, or the player's own
          /// state when nothing is selected.
          /// </summary>
          public void SetInformation()
          {
              var tab = infoTabController.CurControl;

              if (tab != null)
              {
                  // Dispatch uses exact runtime types; a tab whose type matches none of these
                  // branches is left unchanged.
                  var type = tab.GetType();
                    
                  if (type == typeof(InventoryPreviewTabControl))
                  {
                      var preview = tab as InventoryPreviewTabControl;
                      preview.Respawn();
                  }
                  else if (type == typeof(InventoryCharacterInfoTabControl))
                  {
                      // With an item selected the character tab shows stats for it; without one it
                      // is cast to PlayerCharacterInfoTabControl and its parameterless
                      // SetInformation is called.
                      var character = tab as InventoryCharacterInfoTabControl;

                      if (CurItem != null)
                          character.SetInformation(CurItem);
                      else
                          ((PlayerCharacterInfoTabControl)character).SetInformation();
                  }
                  else if (type == typeof(CharacterInfoSkillTabControl))
                  {
                      var skill = tab as CharacterInfoSkillTabControl;

                      if (CurItem != null)
                          skill.SetPreviewSkills(CurItem);
                      else
                          skill.ResetSkills();
                  }
                  else if (type == typeof(ItemSetTabControl))
                  {
                      var itemset = tab as ItemSetTabControl;
                      itemset.SetPreset();
                  }
              }
          }

        /// <summary>
        /// Disables the close button and loads the inventory tables before the base section opens;
        /// Init turns closing back on.
        /// </summary>
        public override void ViewSection()
        {
            CampMgr.Instance.EnableClose(false);
            StartCoroutine(LoadInventoryData());
        }

        /// <summary>
        /// Loads the asset bundle, fills the five table managers from it and releases the bundle
        /// before the section is shown.
        /// </summary>
        IEnumerator LoadInventoryData()
        {
            string data_key = "inventorydata.telrenix";
            // The coroutine waits here until the bundle is loaded, so the lookups below can read
            // it.
            yield return ResourcesMgr.LoadAssetBundle(data_key);

            // Each asset is cast to its table type and its data handed to the matching manager;
            // Clear empties all five again.
            var preset = ResourcesMgr.GetAssetBundle(data_key, "SystemData_PresetSlot") as SystemData_PresetSlot;
            SystemDataMgr.Instance.PresetSlotMgr.Initialize(preset.data);
            var inven = ResourcesMgr.GetAssetBundle(data_key, "SystemData_InventorySlot") as SystemData_InventorySlot;
            SystemDataMgr.Instance.InvenSlotMgr.Initialize(inven.data);
            var recipe = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Recipe") as SystemData_Recipe;
            SystemDataMgr.Instance.RecipeMgr.Initialize(recipe.data);
            var bonuspassiveupgrade = ResourcesMgr.GetAssetBundle(data_key, "SystemData_BonusPassiveUpgrade") as SystemData_BonusPassiveUpgrade;
            SystemDataMgr.Instance.UpgradeBonusPassiveMgr.Initialize(bonuspassiveupgrade.data);
            var transcendenceData = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Transcendence") as SystemData_Transcendence;
            SystemDataMgr.Instance.TranscendenceMgr.Initialize(transcendenceData.data);

            // The inventory slot state is set only after the slot tables have been initialised.
            Player.Instance.InvenMgr.SetInvenSlot();

            // The bundle is unloaded once its data has been copied into the managers.
            ResourcesMgr.UnloadAssetBundle(data_key);

            // The base view runs last, so anything it starts already has the tables available.
            base.ViewSection();
        }

        /// <summary>
        /// Refreshes the capacity label: red at the maximum, white below it, with the count/max
        /// text.
        /// </summary>
        public void UpdateLimit()
        {
            if (Player.Instance.InvenMgr.IsMax)
                limit_inven.Color = Color.red;
            else
                limit_inven.Color = Color.white;

            limit_inven.Text = string.Format(Util.LocalizedContentsString("HAVEITEMS"), Player.Instance.InvenMgr.InventoryCount, Player.Instance.InvenMgr.MaxInventory);
        }

        /// <summary>
        /// Maps an item category to a list tab and activates the section root; categories not
        /// listed default to tab 0.
        /// </summary>
        public void SetStartTab(ItemCategory category)
        {
            // Tab order is Weapon 0, Armor 1, Supplies 2, Box 3, Skin 4, so Box and Skin are not
            // in enum order.
            byte startTab = 0;

            switch (category)
            {
                case ItemCategory.Weapon:
                    startTab = (byte)0;
                    break;
                case ItemCategory.Armor:
                    startTab = (byte)1;
                    break;
                case ItemCategory.Supplies:
                    startTab = (byte)2;
                    break;
                case ItemCategory.Skin:
                    startTab = (byte)4;
                    break;
                case ItemCategory.Box:
                    startTab = (byte)3;
                    break;
            }

            tabController.StartTab = startTab;
            // root comes from the base section and is activated so the chosen tab shows.
            root.SetActive(true);
        }

        /// <summary>
        /// Steps the filter backwards within the current category's types, wrapping through "all
        /// items" (-1), then rebuilds the list and label.
        /// </summary>
        public void PreviousFilter()
        {
            switch (tab_control.itemCategory)
            {
                // From "all" it goes to Costume, from Equipment back to "all", and otherwise to
                // the previous enum value; this assumes the weapon types lie between those two in
                // enum order.
                case ItemCategory.Weapon:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Costume;
                    else if (itemType == ItemType.Equipment)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType - 1);
                    break;
                case ItemCategory.Armor:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Helmet;
                    else if (itemType == ItemType.Top)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType - 1);
                    break;
                // Supplies cycles backwards all → Useable → Material → … → Supplies → all, with
                // the Useable to Material step set directly rather than by subtracting one.
                case ItemCategory.Supplies:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Useable;
                    else if (itemType == ItemType.Useable)
                        itemType = ItemType.Material;
                    else if (itemType == ItemType.Supplies)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType - 1);
                    break;
                // Skin cycles backwards all → Paint → UnitSkin → … → Skin → all, with Paint to
                // UnitSkin set directly.
                case ItemCategory.Skin:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Paint;
                    else if (itemType == ItemType.Paint)
                        itemType = ItemType.UnitSkin;
                    else if (itemType == ItemType.Skin)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType - 1);
                    break;
                case ItemCategory.Box:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Package;
                    else if (itemType == ItemType.Box)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType - 1);
                    break;
            }

            // The list is rebuilt first so it uses the new filter value.
            tab_control.Reset();

            // The label shows ALLITEMS for -1; otherwise the enum name in upper case is the
            // localisation key, e.g. Helmet gives "HELMET".
            if (itemType == (ItemType)(-1))
            {
                filter.Text = Util.LocalizedNameString("ALLITEMS");
            }
            else
            {
                filter.Text = Util.LocalizedNameString(itemType.ToString().ToUpper());
            }
        }

        /// <summary>
        /// Mirror of PreviousFilter: steps forward through the category's types and wraps back to
        /// "all items".
        /// </summary>
        public void NextFilter()
        {
            switch (tab_control.itemCategory)
            {
                // Weapons go all → Equipment → … → Costume → all, using +1 in between.
                case ItemCategory.Weapon:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Equipment;
                    else if (itemType == ItemType.Costume)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType + 1);
                    break;
                case ItemCategory.Armor:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Top;
                    else if (itemType == ItemType.Helmet)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType + 1);
                    break;
                // Supplies goes all → Supplies → … → Material → Useable → all, with Material to
                // Useable and Useable to all set directly.
                case ItemCategory.Supplies:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Supplies;
                    else if (itemType == ItemType.Useable)
                        itemType = (ItemType)(-1);
                    else if (itemType == ItemType.Material)
                        itemType = ItemType.Useable;
                    else
                        itemType = (ItemType)(itemType + 1);
                    break;
                // Skin goes all → Skin → … → UnitSkin → Paint → all, with the last two steps set
                // directly.
                case ItemCategory.Skin:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Skin;
                    else if (itemType == ItemType.UnitSkin)
                        itemType = ItemType.Paint;
                    else if (itemType == ItemType.Paint)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType + 1);
                    break;
                case ItemCategory.Box:
                    if (itemType == (ItemType)(-1))
                        itemType = ItemType.Box;
                    else if (itemType == ItemType.Package)
                        itemType = (ItemType)(-1);
                    else
                        itemType = (ItemType)(itemType + 1);
                    break;
            }

            tab_control.Reset();

            // Same labelling as PreviousFilter: ALLITEMS for -1, else the upper-case enum name.
            if (itemType == (ItemType)(-1))
            {
                filter.Text = Util.LocalizedNameString("ALLITEMS");
            }
            else
            {
                filter.Text = Util.LocalizedNameString(itemType.ToString().ToUpper());
            }
        }
    }
}
