/*
 * Drives a crafting panel that turns one owned item into a recipe's result item. SetComposeConfirm
 * is the entry point: it wraps the chosen inventory record and loads the recipe, first fetching
 * the unlocked-recipe list from the server when the player's level is below the recipe's
 * requirement. SetComposeData then gathers required materials into matList and candidate
 * sub-materials into ownsList, and draws the slots, price and before/after stats. The nested
 * ComposeInventoryData tracks how many units of each stack are reserved as target, main material
 * or sub material, and the counter buttons rescale those reservations for batch composes.
 * ComposeItem validates everything and sends the request after a popup; the reply reopens the
 * panel on the result after Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

namespace Ire
{
    public class ComposeConfirm : MonoBehaviour
    {
        /// <summary>
        /// Slot showing the recipe's result item; its children are matched by name in SetItemData.
        /// </summary>
        public dfControl reward;

        /// <summary>
        /// Slot showing the target item itself.
        /// </summary>
        public dfControl main;
        /// <summary>
        /// Material slots in display order: index 0 holds the target, then the recipe's other
        /// materials, then sub-material slots. RefreshList indexes straight into this array, so it
        /// must be long enough for all of them.
        /// </summary>
        public dfControl[] materials;
        public dfLabel title;
        /// <summary>
        /// buy and locker swap visibility in SetPrice: buy when the recipe is usable, locker (with
        /// unlock showing the gem price) otherwise.
        /// </summary>
        public dfButton buy;
        public dfLabel price;
        public dfButton locker;
        public dfLabel unlock;

        /// <summary>
        /// Scroll list with one row per ownsList entry, built in SetList; row i corresponds to
        /// ownsList[i].
        /// </summary>
        public dfScrollPanel own;

        /// <summary>
        /// At most one of these panels is visible, chosen by the category of the target (before) or
        /// the result (after).
        /// </summary>
        public dfPanel weapon;
        public dfPanel armor;
        /// <summary>
        /// Stat labels are filled by matching each label's name (AttackValue, DefenseValue and so
        /// on); labels with other names are left untouched.
        /// </summary>
        public dfLabel[] before_weapon;
        public dfLabel[] after_weapon;
        public dfLabel[] before_armor;
        public dfLabel[] after_armor;

        /// <summary>
        /// Skill panels are refilled with prefab instances; Clear removes their children before a
        /// rebuild.
        /// </summary>
        public dfScrollPanel before_skill;
        public dfScrollPanel after_skill;

        public ComposeRewardConfirm reward_confirm;
        public ChangeTargetItemConfirm change_confirn;

        /// <summary>
        /// Batch-count controls, shown only by CheckCounterPanel; labelCounts reads current /
        /// maximum.
        /// </summary>
        [Header("Counter Settings")]
        public dfPanel panelCounter;
        public dfLabel labelCounts;
        public ButtonDataBinding btDownBinding;
        public ButtonDataBinding btUpBinding;

        /// <summary>
        /// Recipe materials in recipe order, so matList[i] pairs with recipe.Materials[i]. It
        /// contains the target wrapper itself when the target is also a material.
        /// </summary>
        private List<ComposeInventoryData> matList = new List<ComposeInventoryData>();
        /// <summary>
        /// Unlocked owned items of the target's grade and category that can be offered as
        /// sub-materials. The entry for the target's own record is the same object as target, so
        /// reservations on it are shared.
        /// </summary>
        private List<ComposeInventoryData> ownsList = new List<ComposeInventoryData>();

        /// <summary>
        /// Wrapper for the item being composed; null after Clear.
        /// </summary>
        private ComposeInventoryData target;

        /// <summary>
        /// Number of sub-material units picked by the player, capped in Use below the target's
        /// Compose value.
        /// </summary>
        private int sub_count = 0;

        /// <summary>
        /// Material whose purchase is pending across BuyMaterial, the confirm popup and the
        /// OnBuyMaterial reply; cleared after the reply.
        /// </summary>
        private ComposeInventoryData cur_material;

        /// <summary>
        /// Inventory record the panel is opened on. After a successful compose outside the tutorial
        /// it becomes the result, so closing the reward reopens on that result.
        /// </summary>
        private InventoryData target_item = null;

        private SDataRecipe recipe;
        private SDataItem result_data;
        /// <summary>
        /// Count of the result item already owned, used to keep owned plus produced under the
        /// result's MaxCount.
        /// </summary>
        private int result_amount;
        /// <summary>
        /// Number of composes done in one request, starting at 1.
        /// </summary>
        private int composeCurCounts;
        /// <summary>
        /// Upper bound shown beside the counter, at least 1. MaxCounts jumps to it, but the up
        /// buttons are limited only by ChangeComposeCount.
        /// </summary>
        private int composeMaxCounts;

        /// <summary>
        /// Wires the counter buttons: a click moves the count by one, a long press by ten.
        /// </summary>
        private void Start()
        {
            btDownBinding.click_binding = DownCounts;
            btDownBinding.long_binding = DownTabCounts;
            btUpBinding.click_binding = UpCounts;
            btUpBinding.long_binding = UpTabCounts;
        }

        /// <summary>
        /// Entry point. When reopening, callers must run Clear first, because the build steps
        /// append to the lists and the scroll panel. Items with Compose at or below zero have no
        /// recipe: the panel shows only the target with every material slot closed, '-' for after
        /// stats and a zero price. The recipe is not loaded, so after Clear it stays null and
        /// ComposeItem returns at once.
        /// </summary>
        public void SetComposeConfirm(InventoryData target)
        {
            target_item = target;

            this.target = new ComposeInventoryData(target);

            // Grade 30 Dungeon or Quest items get a different menu title; everything else uses the
            // normal one.
            if ((this.target.ItemData.SubGroup.Equals("Dungeon") || this.target.ItemData.SubGroup.Equals("Quest")) && this.target.ItemData.Grade == 30)
            {
                title.Text = Util.LocalizedNameString("OTHERWORLDLYCOMPOSEMENU");
            }
            else
            {
                title.Text = Util.LocalizedNameString("COMPOSEMENU");
            }

            if (this.target.ItemData.Compose <= 0)
            {
                SetItemData(main, this.target.ItemData, this.target.InvenData, false);

                HideItemData(reward);

                for (int i = 0; i < materials.Length; ++i)
                {
                    SetMaterialData(materials[i], null, 0, 0, false, true);
                }

                for (int i = 0; i < after_weapon.Length; ++i)
                {
                    after_weapon[i].Text = "-";
                }

                for (int i = 0; i < after_armor.Length; ++i)
                {
                    after_armor[i].Text = "-";
                }

                price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(0));
            }
            else
            {
                // Below the recipe's level requirement, SetPrice needs the unlocked-recipe list to
                // choose between buy and unlock. That list is fetched from the server first, and
                // SetComposeData runs in its callback instead of directly.
                recipe = SystemDataMgr.Instance.RecipeMgr.Find(this.target.ItemData.ComposeIndex);
                if (recipe.MakeNeedLevel > Player.Instance.Level)
                {
                    GetUnlockRecipes();
                }
                else
                {
                    SetComposeData();
                }
            }
        }

        /// <summary>
        /// Builds all state for a recipe-backed compose, and the order matters. Materials and owns
        /// must be gathered and composeMaxCounts computed before CheckCounterPanel prints the
        /// counter. ownsList must also be complete before SetList creates one row per entry.
        /// </summary>
        private void SetComposeData()
        {
            SetItemData(main, target.ItemData, target.InvenData, false);

            result_data = SystemDataMgr.Instance.ItemMgr.Find(recipe.ResultIndex);
            result_amount = Player.Instance.InvenMgr.GetOwnItemCount(recipe.ResultIndex);

            // Reward preview record: the result item carrying over the target's skills, sockets
            // and transcendence level.
            InventoryData data = new InventoryData();
            data.item_index = result_data.Index;
            data.items_skill = target.InvenData.items_skill;
            data.items_socket = target.InvenData.items_socket;
            data.transcendence_level = target.InvenData.transcendence_level;

            SetItemData(reward, result_data, data, true);

            composeCurCounts = 1;
            // Gold caps the batch size, and a recipe with no positive price leaves it unbounded.
            // For example, 2500 gold at price 1000 allows 2 composes.
            composeMaxCounts = recipe.Price > 0 ? Player.Instance.Gold / recipe.Price : int.MaxValue;

            // Reserves one unit of the target's stack, so that unit is no longer counted as free
            // for sub use.
            target.UseTarget();

            // Maps inventory serial numbers to existing wrappers, so the owns loop reuses target
            // instead of creating a second wrapper for the same stack.
            Dictionary<long, ComposeInventoryData> composes = new Dictionary<long, ComposeInventoryData>();
            composes.Add(target.InvenData.inven_sn, target);

            int total = recipe.Materials.Length;
            for (int i = 0; i < total; ++i)
            {
                SDataRecipe.Material mat = recipe.Materials[i];

                ComposeInventoryData material = null;
                // When the recipe asks for more of the target item itself, the target wrapper
                // doubles as that material, so its target and main reservations come from one
                // stack.
                if (target.ItemData.Index == mat.Index)
                {
                    material = target;
                }
                else
                {
                    // A material the player lacks still gets a wrapper, built on a bare record
                    // holding only the item index, so its slot can show the shortfall and offer a
                    // purchase.
                    InventoryData inven = Player.Instance.InvenMgr.GetOwnItemByIndex(mat.Index);
                    if (inven == null)
                    {
                        inven = new InventoryData();
                        inven.item_index = mat.Index;
                    }

                    material = new ComposeInventoryData(inven);
                }

                // SetMainAmount stores the per-compose quantity. ComposeCount(1) then sets
                // main_amount from it and trims it to the stock owned.
                material.SetMainAmount(mat.Value);
                material.ComposeCount(composeCurCounts);
                
                matList.Add(material);

                // Each material limits the batch by whole multiples of its stock. For example,
                // with 10 of the target item held and used as material with Value 2, TargetAmount
                // is 1, so 10 / 3 = 3 composes.
                composeMaxCounts = Mathf.Min(composeMaxCounts, material.InvenData.item_count / (material.TargetAmount + mat.Value));
            }

            // Caps the batch at the room left under the result's stack limit; for example,
            // MaxCount 99 with 95 owned allows 4. The floor of 1 keeps the counter valid even when
            // nothing is affordable; ComposeItem rejects that case instead.
            composeMaxCounts = Mathf.Min(composeMaxCounts, result_data.MaxCount - result_amount);
            composeMaxCounts = Mathf.Max(composeMaxCounts, 1);

            // Candidates come from the target's category, with the target's grade passed as both
            // grade arguments.
            List<InventoryData> owns = Player.Instance.InvenMgr.GetOwnItemsByCategoryWithGrade(target.ItemData.Grade, target.ItemData.Grade, target.ItemData.Category);
            total = owns.Count;
            for (int i = 0; i < total; ++i)
            {
                InventoryData inven = owns[i];
                // Locked items are never offered as sub-materials.
                if (inven.is_lock)
                {
                    continue;
                }

                // Accessories do not mix transcendence and regular types. A transcendence target
                // only accepts its own type, and a regular one excludes transcendence accessories.
                if (target.ItemData.Category == ItemCategory.accessory)
                {
                    SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
                    if (target.ItemData.Type == ItemType.Accessory_Transcendence)
                    {
                        if (target.ItemData.Type != item.Type)
                        {
                            continue;
                        }
                    }
                    else if (item.Type == ItemType.Accessory_Transcendence)
                    {
                        continue;
                    }
                }

                ComposeInventoryData material = null;
                if (!composes.TryGetValue(inven.inven_sn, out material))
                {
                    material = new ComposeInventoryData(inven);
                }

                ownsList.Add(material);
            }

            CheckCounterPanel();

            SetPrice();

            SetList();

            SetBeforeData();

            // Preview for the after column, copying the target's serial, skills, sockets, bonus
            // fields and transcendence onto the result index.
            InventoryData afterInvenData = new InventoryData();
            afterInvenData.item_index = result_data.Index;
            afterInvenData.inven_sn = target.InvenData.inven_sn;
            afterInvenData.items_skill = target.InvenData.items_skill;
            afterInvenData.items_socket = target.InvenData.items_socket;
            afterInvenData.bonusattack = target.InvenData.bonusattack;
            afterInvenData.bonuselement = target.InvenData.bonuselement;
            afterInvenData.bonusabnormal = target.InvenData.bonusabnormal;
            afterInvenData.transcendence_level = target.InvenData.transcendence_level;

            SetAfterData(afterInvenData, result_data);
        }

        /// <summary>
        /// Hides every child of the slot; used for the reward slot when there is no recipe.
        /// </summary>
        public void HideItemData(dfControl control)
        {
            int total = control.Controls.Count;
            for (int i = 0; i < total; ++i)
            {
                dfControl child = control.Controls[i];
                child.IsVisible = false;
            }
        }

        /// <summary>
        /// Fills a display slot by child name: Icon, Name, Grade, Step (weapons and armor only) and
        /// Background; any other child is hidden. The reward slot's icon opens ViewRewardInfo, and
        /// other slots open ViewInfo.
        /// </summary>
        public void SetItemData(dfControl control, SDataItem data, InventoryData inven, bool reward)
        {
            Color32 color = Util.GetItemGradeColor(data.Grade);

            int total = control.Controls.Count;
            for (int i = 0; i < total; ++i)
            {
                dfControl child = control.Controls[i];
                switch (child.name)
                {
                    case "Icon":
                        child.IsVisible = true;

                        dfSprite sprite = child as dfSprite;
                        sprite.SpriteName = data.IconName;

                        ButtonDataBinding binding = sprite.GetComponent<ButtonDataBinding>();

                        if (reward)
                        {
                            binding.data = inven;
                            binding.click_binding = ViewRewardInfo;
                        }
                        else
                        {
                            binding.data = inven;
                            binding.click_binding = ViewInfo;
                        }
                        break;
                    case "Name":
                        child.IsVisible = true;

                        dfLabel name = child as dfLabel;
                        name.Text = Util.LocalizedNameString(data.Localize);
                        name.Color = color;
                        break;
                    case "Grade":
                        child.IsVisible = true;

                        dfLabel grade = child as dfLabel;
                        // The grade text includes the inventory record's transcendence level.
                        grade.Text = Util.GetItemGradeString(data.Grade, inven.transcendence_level);
                        grade.Color = color;
                        break;
                    case "Step":
                        if (data.Category == ItemCategory.weapon || data.Category == ItemCategory.armor)
                        {
                            child.IsVisible = true;

                            dfLabel step = child as dfLabel;
                            step.Text = Util.GetItemGradeStep(data.Step);
                        }
                        else
                        {
                            child.IsVisible = false;
                        }
                        break;
                    case "Background":
                        dfSprite background = child as dfSprite;
                        child.IsVisible = true;

                        background.SpriteName = Util.GetItemRarityFrame(data.Rarity);
                        break;
                    default:
                        child.IsVisible = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one material slot in one of three states. close shows the X frame and hides all
        /// other children. A null inven shows an empty slot asking for a sub item of the target's
        /// grade. Otherwise the item is drawn with use_amount/need_amount. use_toggle marks a
        /// chosen sub-material: its buy button is hidden and a Cancel button calls UnUse.
        /// </summary>
        private void SetMaterialData(dfControl control, ComposeInventoryData inven, int need_amount, int use_amount, bool use_toggle, bool close)
        {
            int total = control.Controls.Count;

            if (close)
            {
                for (int i = 0; i < total; ++i)
                {
                    dfControl child = control.Controls[i];
                    switch (child.name)
                    {
                        case "Background":
                            dfSprite background = child as dfSprite;
                            background.SpriteName = "Frame_Item_X";
                            background.Color = Color.white;
                            break;
                        default:
                            child.IsVisible = false;
                            break;
                    }
                }
            }
            else
            {
                if (inven == null)
                {
                    // Empty open slots get a grey tint and the plain frame.
                    Color32 color = new Color32(201, 201, 201, 255);
                    for (int i = 0; i < total; ++i)
                    {
                        dfControl child = control.Controls[i];
                        switch (child.name)
                        {
                            case "Background":
                                dfSprite background = child as dfSprite;
                                background.Color = color;

                                background.SpriteName = "Frame_Item";
                                break;
                            case "NeedMaterial":
                                dfLabel needMaterial = child as dfLabel;
                                needMaterial.IsVisible = true;
                                // The localized text gets the target's grade name wrapped in the
                                // grade colour markup.
                                needMaterial.Text = string.Format(Util.LocalizedNameString("NEEDSUBEQUIPMENT"), string.Format(Util.ColorMarkup(Util.GetItemGradeColor(target.ItemData.Grade)), Util.GetItemGradeString(target.ItemData.Grade, 0)));
                                break;
                            default:
                                child.IsVisible = false;
                                break;
                        }
                    }
                }
                else
                {
                    Color32 color = Util.GetItemGradeColor(inven.ItemData.Grade);
                    for (int i = 0; i < total; ++i)
                    {
                        dfControl child = control.Controls[i];

                        switch (child.name)
                        {
                            case "Icon":
                                child.IsVisible = true;

                                dfSprite icon = child as dfSprite;
                                icon.SpriteName = inven.ItemData.IconName;

                                ButtonDataBinding binding = icon.GetComponent<ButtonDataBinding>();
                                // Owned stacks have a non-zero serial and show their inventory
                                // record; placeholders for items the player does not hold show the
                                // static item data instead.
                                if (inven.InvenData.inven_sn != 0)
                                {
                                    binding.data = inven.InvenData;
                                }
                                else
                                {
                                    binding.data = inven.ItemData;
                                }
                                binding.click_binding = ViewInfo;
                                break;
                            case "Name":
                                child.IsVisible = true;

                                dfLabel name = child as dfLabel;
                                name.Text = Util.LocalizedNameString(inven.ItemData.Localize);
                                name.Color = color;
                                break;
                            case "Count":
                                // Only stackable items show a count. For example, 3/5 is drawn red
                                // because 5 are needed and only 3 are covered.
                                if (inven.ItemData.MaxCount > 1)
                                {
                                    dfLabel count = child as dfLabel;
                                    child.IsVisible = true;

                                    count.Text = Util.AppendString(use_amount, '/', need_amount);

                                    if (need_amount > use_amount)
                                    {
                                        count.Color = Color.red;
                                    }
                                    else
                                    {
                                        count.Color = Color.white;
                                    }
                                }
                                else
                                {
                                    child.IsVisible = false;
                                }
                                break;
                            case "Grade":
                                child.IsVisible = true;

                                dfLabel grade = child as dfLabel;
                                grade.Text = Util.GetItemGradeString(inven.ItemData.Grade, inven.InvenData.transcendence_level);
                                grade.Color = color;
                                break;
                            case "Step":
                                if (inven.ItemData.Category == ItemCategory.weapon || inven.ItemData.Category == ItemCategory.armor)
                                {
                                    child.IsVisible = true;

                                    dfLabel step = child as dfLabel;
                                    step.Text = Util.GetItemGradeStep(inven.ItemData.Step);
                                }
                                else
                                {
                                    child.IsVisible = false;
                                }
                                break;
                            case "Button":
                                if (use_toggle)
                                {
                                    child.IsVisible = false;
                                }
                                else if (inven.ItemData.Category == ItemCategory.pet || inven.ItemData.Category == ItemCategory.material)
                                {
                                    // Purchase is offered only for pets and materials that are
                                    // short and purchasable (BuyType not -1). The gem price covers
                                    // just the missing units; for example, BuyPrice 20 with 5
                                    // needed and 3 held shows 40.
                                    if (need_amount > use_amount && (int)inven.ItemData.BuyType != -1)
                                    {
                                        child.IsVisible = true;

                                        dfButton button = child as dfButton;
                                        button.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), ' ', Util.ConvertNumberForm(inven.ItemData.BuyPrice * (need_amount - use_amount)));

                                        binding = child.GetComponent<ButtonDataBinding>();
                                        binding.data = inven;
                                        binding.click_binding = BuyMaterial;
                                    }
                                    else
                                    {
                                        child.IsVisible = false;
                                    }
                                }
                                else
                                {
                                    child.IsVisible = false;
                                }
                                break;
                            case "Background":
                                dfSprite background = child as dfSprite;
                                background.SpriteName = Util.GetItemRarityFrame(inven.ItemData.Rarity);
                                break;
                            case "Cancel":
                                if (use_toggle)
                                {
                                    child.IsVisible = true;

                                    binding = child.GetComponent<ButtonDataBinding>();
                                    binding.click_binding = UnUse;
                                    binding.data = inven;
                                }
                                else
                                {
                                    child.IsVisible = false;
                                }
                                break;
                            default:
                                child.IsVisible = false;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Row click handler for the sub-material list. Items with item_state 1 are refused with a
        /// toast. Otherwise a unit is added only while sub_count + 1 stays below Compose, which
        /// counts the target too: with Compose 3, at most two sub units can be chosen. The tutorial
        /// step advances even when nothing was added, but not after a refusal.
        /// </summary>
        public void Use<T>(T data)
        {
            ComposeInventoryData compose = data as ComposeInventoryData;
            if (compose.InvenData.item_state == 1)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANTSELECT"));
                return;
            }
            else
            {
                if (sub_count + 1 < target.ItemData.Compose)
                {
                    if (compose.UseSub())
                    {
                        ++sub_count;
                        RefreshList();
                    }
                }
            }

            if(CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }
        }

        /// <summary>
        /// Cancel handler on a chosen sub slot: drops one reserved unit from that wrapper and
        /// decrements sub_count before redrawing.
        /// </summary>
        public void UnUse<T>(T data)
        {
            ComposeInventoryData compose = data as ComposeInventoryData;
            compose.UnUseSub();
            --sub_count;

            RefreshList();
        }

        /// <summary>
        /// Accepts a wrapper, an inventory record or static item data. A wrapper is unwrapped to
        /// its record; anything else goes to ItemInformation as is.
        /// </summary>
        public void ViewInfo<T>(T data)
        {
            if (data is ComposeInventoryData)
            {
                ComposeInventoryData compose = data as ComposeInventoryData;
                CampMgr.Instance.ItemInformation(compose.InvenData);
            }
            else
            {
                CampMgr.Instance.ItemInformation(data);
            }
        }

        /// <summary>
        /// Reward icon handler. The preview record is not in the inventory, so the static data is
        /// looked up by its index and shown together with it.
        /// </summary>
        public void ViewRewardInfo<T>(T data)
        {
            InventoryData inven = data as InventoryData;

            CampMgr.Instance.ItemInformation(SystemDataMgr.Instance.ItemMgr.Find(inven.item_index), inven);
        }

        /// <summary>
        /// The recipe counts as usable if the player meets its level or has unlocked it. When
        /// usable, the panel shows the gold cost of the whole batch, red when above the player's
        /// gold; for example, price 1000 with count 3 shows 3000. Otherwise it shows the required
        /// level on the locker and the gem unlock price, red when above the player's gems.
        /// </summary>
        private void SetPrice()
        {
            if (recipe.MakeNeedLevel <= Player.Instance.Level || Player.Instance.IsUnlockedRecipe(recipe.Index))
            {
                buy.IsVisible = true;
                locker.IsVisible = false;

                int finalPrice = recipe.Price * composeCurCounts;
                price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(finalPrice));

                if (finalPrice > Player.Instance.Gold)
                {
                    price.Color = Color.red;
                }
                else
                {
                    price.Color = new Color32(255, 194, 29, 255);
                }
            }
            else
            {
                buy.IsVisible = false;
                locker.IsVisible = true;

                locker.Text = Util.AppendString(recipe.MakeNeedLevel, Util.LocalizedNameString("LEVEL"));
                unlock.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(recipe.UnlockPrice));

                if (recipe.UnlockPrice > Player.Instance.Gem)
                {
                    unlock.Color = Color.red;
                }
                else
                {
                    unlock.Color = new Color32(255, 194, 29, 255);
                }
            }
        }

        #region Need Equipment part function

        /// <summary>
        /// Instantiates one ComposeList row per ownsList entry, in the same order, then draws
        /// everything through RefreshList. Rows are afterwards only shown or hidden, so ownsList
        /// must not change length without Clear and a rebuild.
        /// </summary>
        private void SetList()
        {
            GameObject origin = ResourcesMgr.LoadResource("UI/Camp/ComposeList") as GameObject;

            int total = ownsList.Count;
            for (int i = 0; i < total; ++i)
            {
                dfControl child = own.AddPrefab(origin);
                child.AllowSignalEvents = false;
            }
            origin = null;

            RefreshList();
        }

        /// <summary>
        /// Redraws all material slots and list rows from the current reservations. Slot 0 is the
        /// target, and the other materials follow from slot 1 in matList order. The remaining slots
        /// up to Compose plus the material count become empty need slots and the rest are closed.
        /// Chosen sub units then overwrite the slots after the materials.
        /// </summary>
        private void RefreshList()
        {
            int matTotal = materials.Length;

            // need is the full requirement, its own units plus the per-compose main amount. use is
            // what the target wrapper has reserved, which ComposeCount trims to the stack held, so
            // a shortfall shows red.
            SetMaterialData(materials[0], target, target.TargetAmount + composeCurCounts * target.DefaultMainAmount, target.TargetAmount + target.MainAmount, false, false);

            int controlTotal = matList.Count;
            // For example, with Compose 3, one material other than the target and six slots: slot
            // 0 is the target, slot 1 the material, slots 2 and 3 are open sub slots (lastMatCount
            // 4), and slots 4 and 5 are closed.
            int lastMatCount = target.ItemData.Compose + controlTotal;
            int controlIndex = 1;
            for (int i = 0; i < controlTotal; ++i)
            {
                ComposeInventoryData matData = matList[i];
                // When the target is also a material it already occupies slot 0, so it is skipped
                // here and the open-slot range shrinks by one.
                if (matData.InvenData.inven_sn == target.InvenData.inven_sn)
                {
                    --lastMatCount;
                }
                else
                {
                    // Uses recipe.Materials[i], relying on matList keeping recipe order.
                    SetMaterialData(materials[controlIndex++], matData, recipe.Materials[i].Value * composeCurCounts, matData.MainAmount, false, false);
                }
            }

            for (int i = controlIndex; i < matTotal; ++i)
            {
                if (i < lastMatCount)
                {
                    SetMaterialData(materials[i], null, 0, 0, false, false);
                }
                else
                {
                    SetMaterialData(materials[i], null, 0, 0, false, true);
                }
            }

            int usedCount = 0;
            controlTotal = ownsList.Count;
            for (int i = 0; i < controlTotal; ++i)
            {
                ComposeInventoryData material = ownsList[i];

                if (material.SubAmount > 0)
                {
                    for (int j = 0; j < material.SubAmount; ++j)
                    {
                        ++usedCount;
                        // Each reserved sub unit gets its own slot with a Cancel button. usedCount
                        // is already 1 on the first unit, so with one material the first sub goes
                        // to slot 2.
                        SetMaterialData(materials[matList.Count + usedCount], material, 1, 1, true, false);
                    }
                }

                // A row stays visible only while at least one unit of its stack is unreserved.
                if (material.IsUsableForSub)
                {
                    dfControl child = own.Controls[i];
                    child.IsVisible = true;

                    SetListData(material, child);
                }
                else
                {
                    dfControl child = own.Controls[i];
                    child.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Fills one sub-material row: a click reserves a unit via Use and a long press shows info.
        /// The Count child shows the unreserved units for stackables. Equip is visible whenever
        /// item_state is not 0.
        /// </summary>
        private void SetListData(ComposeInventoryData compose, dfControl control)
        {
            ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
            binding.click_binding = Use;
            binding.long_binding = ViewInfo;
            binding.data = compose;

            if(CampMgr.Instance.IsTutorial == true)
            {
                // During the tutorial, the overlay is played on each row whose item_state is 0.
                if(compose.InvenData.item_state == 0)
                CampMgr.Instance.PlayTutorialOverlay(control);
            }

            Color32 color = Util.GetItemGradeColor(compose.ItemData.Grade);

            int total = control.Controls.Count;
            for (int i = 0; i < total; ++i)
            {
                dfControl child = control.Controls[i];
                switch (child.name)
                {
                    case "Name":
                        dfLabel name = child as dfLabel;
                        name.Text = Util.LocalizedNameString(compose.ItemData.Localize);
                        name.Color = color;
                        break;
                    case "Icon":
                        dfSprite icon = child as dfSprite;
                        icon.SpriteName = compose.ItemData.IconName;
                        break;
                    case "Grade":
                        dfLabel grade = child as dfLabel;
                        grade.Text = Util.GetItemGradeString(compose.ItemData.Grade, compose.InvenData.transcendence_level);
                        grade.Color = color;
                        break;
                    case "Step":
                        if (compose.ItemData.Category == ItemCategory.weapon || compose.ItemData.Category == ItemCategory.armor)
                        {
                            child.IsVisible = true;

                            dfLabel step = child as dfLabel;
                            step.Text = Util.GetItemGradeStep(compose.ItemData.Step);
                        }
                        else
                        {
                            child.IsVisible = false;
                        }
                        break;
                    case "Count":
                        if (compose.ItemData.MaxCount > 1)
                        {
                            child.IsVisible = true;

                            dfLabel count = child as dfLabel;
                            count.Text = Util.AppendString('x', compose.GetUsableAmount());
                        }
                        else
                        {
                            child.IsVisible = false;
                        }
                        break;
                    case "Background":
                        dfSprite background = child as dfSprite;
                        background.SpriteName = Util.GetItemRarityFrame(compose.ItemData.Rarity);
                        break;
                    case "Equip":
                        child.IsVisible = !(compose.InvenData.item_state == 0);
                        break;
                    default:
                        continue;
                }
            }
        }

        #endregion

        #region Compose Ability Upgrade

        /// <summary>
        /// Shows the current stats of the owned target, picking the weapon or armor panel by the
        /// target's category; other categories show only skills.
        /// </summary>
        private void SetBeforeData()
        {
            if (target.ItemData.Category == ItemCategory.weapon)
            {
                weapon.IsVisible = true;
                armor.IsVisible = false;

                SetWeaponAbility(target.InvenData, target.ItemData, before_weapon);
                SetSkills(target.InvenData, target.ItemData, before_skill);
            }
            else if (target.ItemData.Category == ItemCategory.armor)
            {
                weapon.IsVisible = false;
                armor.IsVisible = true;

                SetArmorAbility(target.InvenData, before_armor);
                SetSkills(target.InvenData, target.ItemData, before_skill);
            }
            else
            {
                weapon.IsVisible = false;
                armor.IsVisible = false;

                SetSkills(target.InvenData, target.ItemData, before_skill);
            }
        }

        /// <summary>
        /// Shows the result's stats from its static data rather than an inventory record, so values
        /// come with bonus ranges instead of transcendence bonuses. The panel is chosen by the
        /// result's category.
        /// </summary>
        private void SetAfterData(InventoryData inven, SDataItem data)
        {
            if (data.Category == ItemCategory.weapon)
            {
                weapon.IsVisible = true;
                armor.IsVisible = false;

                SetWeaponAbility(data, after_weapon);
                SetSkills(inven, data, after_skill);
            }
            else if (data.Category == ItemCategory.armor)
            {
                weapon.IsVisible = false;
                armor.IsVisible = true;

                SetArmorAbility(data, after_armor);
                SetSkills(inven, data, after_skill);
            }
            else
            {
                weapon.IsVisible = false;
                armor.IsVisible = false;

                SetSkills(inven, data, after_skill);
            }
        }

        /// <summary>
        /// Writes the owned item's stats, appending the transcendence bonus in parentheses when it
        /// is positive, for example '120 (+15)'. Element and abnormal labels read '-' when the item
        /// has no such type. Their icon name is built from the target's type between 'Add' and
        /// 'Power'.
        /// </summary>
        private void SetWeaponAbility(InventoryData inven, SDataItem data, dfLabel[] values)
        {
            Ability ability = AbilityCalculator.GetItemAbility(inven, false);
            Ability transcendability = AbilityCalculator.GetTranscendenceAbility(inven);

            int total = values.Length;
            for (int i = 0; i < total; ++i)
            {
                dfLabel value = values[i];
                switch (value.name)
                {
                    case "AttackValue":
                        if (transcendability.AttackPower > 0f)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.AttackPower), " (+", Util.ConvertNumberForm(transcendability.AttackPower), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.AttackPower);
                        }
                        break;
                    case "ElementValue":
                        if (data.Ability.ElementType == ElementType.None)
                        {
                            value.Text = "-";
                        }
                        else
                        {
                            if (transcendability.ElementPower > 0f)
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.ElementType, "Power")), Util.ConvertNumberForm(ability.ElementPower), " (+", Util.ConvertNumberForm(transcendability.ElementPower), ')');
                            }
                            else
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.ElementType, "Power")), Util.ConvertNumberForm(ability.ElementPower));
                            }
                        }
                        break;
                    case "AbnormalValue":
                        if (data.Ability.AbnormalType == AbnormalType.None)
                        {
                            value.Text = "-";
                        }
                        else
                        {
                            if (transcendability.AbnormalPower > 0f)
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.AbnormalType, "Power")), Util.ConvertNumberForm(ability.AbnormalPower), " (+", Util.ConvertNumberForm(transcendability.AbnormalPower), ')');
                            }
                            else
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.AbnormalType, "Power")), Util.ConvertNumberForm(ability.AbnormalPower));
                            }
                        }
                        break;
                    case "CriticalValue":
                        if (transcendability.CriticalRate > 0)
                        {
                            value.Text = Util.AppendString(Util.ReviseFloatError(ability.CriticalRate, 2), "% (+", Util.ReviseFloatError(transcendability.CriticalRate, 2), "%)");
                        }
                        else
                        {
                            value.Text = Util.AppendString(Util.ReviseFloatError(ability.CriticalRate, 2), '%');
                        }
                        break;
                    case "ForceValue":
                        if (transcendability.Force > 0)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.Force), " (+", Util.ConvertNumberForm(transcendability.Force), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.Force);
                        }
                        break;
                    default:
                        continue;
                }
            }

            // Both Ability objects are handed back to AbilityCalculator after the last read, so
            // they must not be used past this point.
            AbilityCalculator.RefundAbilityVariable(ability);
            AbilityCalculator.RefundAbilityVariable(transcendability);
        }

        /// <summary>
        /// Writes base stats from the item's static data. Where the lookup has a positive bonus,
        /// the value becomes a range from base to base plus bonus; for example, base 100 with bonus
        /// 20 shows '100~120'. Critical rate and force never get a range.
        /// </summary>
        private void SetWeaponAbility(SDataItem item, dfLabel[] values)
        {
            Ability ability = AbilityCalculator.GetItemAbility(item);

            int total = values.Length;
            for (int i = 0; i < total; ++i)
            {
                dfLabel value = values[i];
                switch (value.name)
                {
                    case "AttackValue":
                        if (item.Lookup.BonusAttackPower <= 0)
                        {
                            value.Text = Util.ConvertNumberForm(ability.AttackPower);
                        }
                        else
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.AttackPower), '~', Util.ConvertNumberForm(ability.AttackPower + item.Lookup.BonusAttackPower));
                        }
                        break;
                    case "ElementValue":
                        if (item.Ability.ElementType == ElementType.None)
                        {
                            value.Text = "-";
                        }
                        else
                        {
                            if (item.Lookup.BonusElementPower <= 0)
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.ElementType, "Power")), Util.ConvertNumberForm(ability.ElementPower));
                            }
                            else
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.ElementType, "Power")), Util.ConvertNumberForm(ability.ElementPower), '~', Util.ConvertNumberForm(ability.ElementPower + item.Lookup.BonusElementPower));
                            }
                        }
                        break;
                    case "AbnormalValue":
                        if (item.Ability.AbnormalType == AbnormalType.None)
                        {
                            value.Text = "-";
                        }
                        else
                        {
                            if (item.Lookup.BonusAbnormalPower <= 0)
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.AbnormalType, "Power")), Util.ConvertNumberForm(ability.AbnormalPower));
                            }
                            else
                            {
                                value.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Add", target.ItemData.Ability.AbnormalType, "Power")), Util.ConvertNumberForm(ability.AbnormalPower), '~', Util.ConvertNumberForm(ability.AbnormalPower + item.Lookup.BonusAbnormalPower));
                            }
                        }
                        break;
                    case "CriticalValue":
                        value.Text = Util.AppendString(Util.ReviseFloatError(ability.CriticalRate, 2), '%');
                        break;
                    case "ForceValue":
                        value.Text = Util.ConvertNumberForm(ability.Force);
                        break;
                    default:
                        continue;
                }
            }

            AbilityCalculator.RefundAbilityVariable(ability);
        }

        /// <summary>
        /// Armor counterpart of the inventory version: defense, four resistances and stability,
        /// each with a positive transcendence bonus appended in parentheses.
        /// </summary>
        private void SetArmorAbility(InventoryData inven, dfLabel[] values)
        {
            Ability ability = AbilityCalculator.GetItemAbility(inven, false);
            Ability transcendability = AbilityCalculator.GetTranscendenceAbility(inven);

            int total = values.Length;
            for (int i = 0; i < total; ++i)
            {
                dfLabel value = values[i];
                switch (value.name)
                {
                    case "DefenseValue":
                        if (transcendability.DefensePower > 0f)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.DefensePower), " (+", Util.ConvertNumberForm(transcendability.DefensePower), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.DefensePower);
                        }
                        break;
                    case "FireResistValue":
                        if (transcendability.FireResist > 0f)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.FireResist), " (+", Util.ConvertNumberForm(transcendability.FireResist), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.FireResist);
                        }
                        break;
                    case "WindResistValue":
                        if (transcendability.WindResist > 0f)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.WindResist), " (+", Util.ConvertNumberForm(transcendability.WindResist), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.WindResist);
                        }
                        break;
                    case "ElectronicResistValue":
                        if (transcendability.ElectronicResist > 0f)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.ElectronicResist), " (+", Util.ConvertNumberForm(transcendability.ElectronicResist), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.ElectronicResist);
                        }
                        break;
                    case "DarknessResistValue":
                        if (transcendability.DarknessResist > 0f)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.DarknessResist), " (+", Util.ConvertNumberForm(transcendability.DarknessResist), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.DarknessResist);
                        }
                        break;
                    case "StabilityValue":
                        if (transcendability.Stability > 0)
                        {
                            value.Text = Util.AppendString(Util.ConvertNumberForm(ability.Stability), " (+", Util.ConvertNumberForm(transcendability.Stability), ')');
                        }
                        else
                        {
                            value.Text = Util.ConvertNumberForm(ability.Stability);
                        }
                        break;
                    default:
                        continue;
                }
            }

            AbilityCalculator.RefundAbilityVariable(ability);
            AbilityCalculator.RefundAbilityVariable(transcendability);
        }

        /// <summary>
        /// Armor counterpart built from static data, with no bonus ranges or transcendence values.
        /// </summary>
        private void SetArmorAbility(SDataItem item, dfLabel[] values)
        {
            Ability ability = AbilityCalculator.GetItemAbility(item);

            int total = values.Length;
            for (int i = 0; i < total; ++i)
            {
                dfLabel value = values[i];
                switch (value.name)
                {
                    case "DefenseValue":
                        value.Text = ability.DefensePower.ToString();
                        break;
                    case "FireResistValue":
                        value.Text = Util.ConvertNumberForm(ability.FireResist);
                        break;
                    case "WindResistValue":
                        value.Text = Util.ConvertNumberForm(ability.WindResist);
                        break;
                    case "ElectronicResistValue":
                        value.Text = Util.ConvertNumberForm(ability.ElectronicResist);
                        break;
                    case "DarknessResistValue":
                        value.Text = Util.ConvertNumberForm(ability.DarknessResist);
                        break;
                    case "StabilityValue":
                        value.Text = Util.ConvertNumberForm(ability.Stability);
                        break;
                    default:
                        continue;
                }
            }

            AbilityCalculator.RefundAbilityVariable(ability);
        }

        /// <summary>
        /// Adds skill entries in two passes. The first pass covers the item's three lookup skill
        /// points: slot 0 is always unlocked, slot 1 from grade 11 and slot 2 from grade 21, so at
        /// grade 15 slot 2 is passed as locked. The second pass adds every skill stored on the
        /// inventory record as unlocked. The lookup must provide at least three skill points.
        /// </summary>
        private void SetSkills(InventoryData item, SDataItem item_data, dfScrollPanel panel)
        {
            for (byte i = 0; i < 3; ++i)
            {
                SDataItemLookup.SkillPoint skillPoint = item_data.Lookup.SkillPoints[i];
                if (skillPoint.Type != SkillType.None)
                {
                    AddSkill(panel, i, i == 0 || (i == 1 && item_data.Grade >= 11) || (i == 2 && item_data.Grade >= 21) ? false : true, skillPoint.Type, skillPoint.Value);
                }
            }

            int total = item.items_skill.Count;
            for (byte i = 0; i < total; ++i)
            {
                SkillData skill = item.items_skill[i];
                SkillType type = (SkillType)skill.skill_index;

                if (type != SkillType.None)
                {
                    AddSkill(panel, i, false, type, skill.skill_point);
                }
            }
        }

        /// <summary>
        /// Instantiates an UpgradeSkillPoint prefab in the panel, turns off signal events on its
        /// children and sets the Icon child from the skill's data.
        /// </summary>
        private void AddSkill(dfControl panel, byte slot, bool is_lock, SkillType type, int point)
        {
            GameObject origin = ResourcesMgr.LoadResource("UI/Camp/UpgradeSkillPoint") as GameObject;

            dfControl child = panel.AddPrefab(origin);

            int total = child.Controls.Count;
            for (int i = 0; i < total; ++i)
            {
                dfControl sub = child.Controls[i];
                sub.AllowSignalEvents = false;

                switch (sub.name)
                {
                    case "Icon":
                        dfSprite sprite = sub as dfSprite;
                        SDataSkill data = SystemDataMgr.Instance.PlayerSkillMgr.FindSkill(type);
                        sprite.SpriteName = data.IconName;
                        break;
                }
            }
            origin = null;
        }

        #endregion

        /// <summary>
        /// Buy button handler. It checks, in order: a recipe exists, gold covers the batch, the
        /// target unit is held, every material has its full batch amount, every chosen sub stack
        /// still covers its reservations, and enough subs were chosen. Each failure shows a toast
        /// and stops. On success a two-button popup asks for confirmation, with a lost-shard
        /// warning instead when a chosen sub item has a filled socket.
        /// </summary>
        public void ComposeItem()
        {
            if (recipe == null)
            {
                return;
            }

            if (recipe.Price * composeCurCounts > Player.Instance.Gold)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));

                // A tutorial cannot continue without gold, so it is skipped.
                if (CampMgr.Instance.IsTutorial)
                {
                    CampMgr.Instance.SkipTutorial();
                }
                return;
            }

            if (!target.IsEnoughTarget)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
                return;
            }

            for (int i = 0; i < matList.Count; ++i)
            {
                ComposeInventoryData mat = matList[i];
                // ComposeCount trims main_amount to the stock held, so comparing it with the
                // untrimmed batch need catches a shortage that IsEnoughMain alone would pass.
                if (!mat.IsEnoughMain || mat.MainAmount < mat.DefaultMainAmount * composeCurCounts)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
                    return;
                }
            }

            bool hasSocket = false;

            int subTotal = ownsList.Count;
            int subCount = 0;
            for (int i = 0; i < subTotal; ++i)
            {
                ComposeInventoryData sub = ownsList[i];
                if (sub.IsUsedForSub)
                {
                    subCount += sub.SubAmount;

                    if (!sub.IsEnoughSub)
                    {
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
                        return;
                    }

                    int total = sub.InvenData.items_socket.Count;
                    for (int j = 0; j < total; ++j)
                    {
                        // A non-zero socket_index marks a filled socket.
                        if (sub.InvenData.items_socket[j].socket_index != 0)
                        {
                            hasSocket = true;
                        }
                    }
                }
            }

            // Compose includes the target itself, so Compose 3 needs at least two sub units.
            if (target.ItemData.Compose > subCount + 1)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
                return;
            }

            if (hasSocket)
            {
                Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmCompose);

                SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find("LOSTSHARD");
                popup.SetData(data.Name, data.Contents);
            }
            else
            {
                SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find("COMPOSECONFIRM");
                Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmCompose);
                popup.SetData(data.Name, data.Contents, data.Name);
            }
        }

        /// <summary>
        /// Builds the request from the current reservations: the target with TargetAmount as its
        /// count, each material with its per-compose DefaultMainAmount, and each chosen sub stack
        /// with its SubAmount. OnComposeItem handles the reply.
        /// </summary>
        private void OnConfirmCompose(bool is_ok)
        {
            if (is_ok)
            {
                ItemData targetItem = target.InvenData.ToItemData();
                // After ComposeCount, TargetAmount equals the batch count, for example 3 for three
                // composes.
                targetItem.item_count = target.TargetAmount;

                var mainItems = new List<ItemData>();

                for (int i = 0; i < matList.Count; ++i)
                {
                    ComposeInventoryData mat = matList[i];

                    ItemData mainItem = mat.InvenData.ToItemData();
                    mainItem.item_count = mat.DefaultMainAmount;
                    mainItems.Add(mainItem);
                }

                var subItems = new List<ItemData>();

                for (int i = 0; i < ownsList.Count; ++i)
                {
                    ComposeInventoryData sub = ownsList[i];
                    if (sub.IsUsedForSub)
                    {
                        ItemData subItem = sub.InvenData.ToItemData();
                        subItem.item_count = sub.SubAmount;
                        subItems.Add(subItem);
                    }
                }

                WebController.Instance.ComposeItem(targetItem, mainItems, subItems, OnComposeItem);
            }
        }

        /// <summary>
        /// Refreshes player data, then shows the reward dialog with the pre-compose target record
        /// and the result. Outside the tutorial the result becomes target_item, so OnCloseReward
        /// reopens the panel on it.
        /// </summary>
        private void OnComposeItem<T>(T data)
        {
            CampMgr.Instance.SetPlayerData();

            Res_ComposeItem res = data as Res_ComposeItem;

            reward_confirm.Init(Util.LocalizedNameString("COMPOSESUCCESS"), target.InvenData, res.compose_result, OnCloseReward);

            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }
            else
            {
                target_item = res.compose_result;
            }
        }

        /// <summary>
        /// In the tutorial, the current section is cast to Barracks and its compose view is closed.
        /// Otherwise the panel is cleared and rebuilt on target_item. Clear must come first because
        /// the rebuild appends to the lists and the scroll panel.
        /// </summary>
        private void OnCloseReward()
        {
            if (CampMgr.Instance.IsTutorial)
            {
                Barracks barracks = CampMgr.Instance.CurSection as Barracks;
                barracks.CloseComposeItem();
            }
            else
            {
                Clear();
                SetComposeConfirm(target_item);
            }
        }

        /// <summary>
        /// Opens the target picker filtered for compose; the chosen record rebuilds the panel
        /// through OnChangeTargetItem.
        /// </summary>
        public void ChangeTargetItem()
        {
            change_confirn.Init(ChangeTargetItemConfirm.ChangeItemFilter.Compose, target_item, OnChangeTargetItem);
        }

        private void OnChangeTargetItem(InventoryData inven)
        {
            Clear();

            SetComposeConfirm(inven);
        }

        /// <summary>
        /// Buy button of a short material slot. The amount is the batch need minus the stack held;
        /// for example, target reservation 0, 4 per compose, count 2 and 5 held gives 3. Nothing
        /// happens when the amount is not positive, and too few gems show a toast. Otherwise a
        /// popup with the title, the coloured item name and the gem price asks for confirmation.
        /// </summary>
        private void BuyMaterial<T>(T material_data)
        {
            cur_material = material_data as ComposeInventoryData;

            int amount = cur_material.TargetAmount + cur_material.DefaultMainAmount * composeCurCounts - (cur_material.InvenData == null ? 0 : cur_material.InvenData.item_count);
            if (amount > 0)
            {
                int price = cur_material.ItemData.BuyPrice * amount;
                if (Player.Instance.Gem < price)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                }
                else
                {
                    SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find("BUYITEM");

                    string[] str = new string[3];
                    str[0] = data.Name;
                    str[1] = string.Format(data.Contents, string.Format(Util.ColorMarkup(Util.GetItemGradeColor(cur_material.ItemData.Grade)), Util.LocalizedNameString(cur_material.ItemData.Localize)));
                    str[2] = Util.AppendString(data.Name, '\n', Util.SpriteMarkup("Icon_Gem"), Util.ConvertNumberForm(price));

                    Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmBuyMaterial);
                    popup.SetData(str);
                }
            }
        }

        /// <summary>
        /// Recomputes the amount from cur_material at confirm time with the same formula as
        /// BuyMaterial and sends the purchase.
        /// </summary>
        private void OnConfirmBuyMaterial(bool is_ok)
        {
            if (is_ok)
            {
                int amount = cur_material.TargetAmount + cur_material.DefaultMainAmount * composeCurCounts - (cur_material.InvenData == null ? 0 : cur_material.InvenData.item_count);
                WebController.Instance.BuyMaterial(cur_material.ItemData.Index, amount, OnBuyMaterial);
            }
        }

        /// <summary>
        /// Reads the refreshed record for the bought item from the inventory and swaps it into the
        /// target and the matching material, rescaling their reservations with the current count.
        /// The bought item must be present in the inventory by now.
        /// </summary>
        private void OnBuyMaterial<T>(T data)
        {
            InventoryData result = Player.Instance.InvenMgr.GetOwnItemByIndex(cur_material.InvenData.item_index);

            // 타겟이 cur 재료랑 같을 경우
            if (target.InvenData.item_index == result.item_index)
            {
                target.InvenData = result;
                target.ComposeCount(composeCurCounts);
            }

            int total = matList.Count;
            for (int i = 0; i < total; ++i)
            {
                ComposeInventoryData material = matList[i];

                if (material.InvenData.item_index == result.item_index)
                {
                    material.InvenData = result;
                    material.ComposeCount(composeCurCounts);

                    // Points cur_material at the matList wrapper, so the limit below uses the
                    // updated record.
                    cur_material = material;

                    break;
                }
            }

            // Recomputes the batch limit from gold, the bought material's stock and the result
            // cap. For example, 9 held with a target reservation and 2 per compose allows 9 / 3 =
            // 3.
            composeMaxCounts = recipe.Price > 0 ? Player.Instance.Gold / recipe.Price : int.MaxValue;
            composeMaxCounts = Mathf.Min(composeMaxCounts, cur_material.InvenData.item_count / ((cur_material.TargetAmount > 0 ? 1 : 0) + cur_material.DefaultMainAmount));
            composeMaxCounts = Mathf.Min(composeMaxCounts, result_data.MaxCount - result_amount);
            composeMaxCounts = Mathf.Max(composeMaxCounts, 1);

            cur_material = null;

            RefreshList();
            SetLabelCounts();
        }

        #region Clear & Helper Function

        /// <summary>
        /// Drops the recipe, target, sub count and both lists, removes list rows and skill entries,
        /// and closes the target picker. composeCurCounts and composeMaxCounts are left for
        /// SetComposeData to reset.
        /// </summary>
        public void Clear()
        {
            recipe = null;
            sub_count = 0;
            target = null;
            matList.Clear();
            ownsList.Clear();

            own.ScrollToTop();
            Util.AllRemoveChildControl(own);
            Util.AllRemoveChildControl(before_skill);
            Util.AllRemoveChildControl(after_skill);

            change_confirn.Close();
        }

        #endregion

        #region Count Function

        /// <summary>
        /// Batch composes are offered only when the recipe needs no sub items (Compose 1) and the
        /// target is stackable. Otherwise the counter stays hidden and the count stays at 1.
        /// </summary>
        private void CheckCounterPanel()
        {
            if (target.ItemData.Compose == 1)
            {
                if (target.ItemData.MaxCount > 1)
                {
                    if (ComposeCounterInit() == true)
                    {
                        panelCounter.IsVisible = true;
                    }
                    else
                    {
                        panelCounter.IsVisible = false;
                    }
                }
                else
                {
                    panelCounter.IsVisible = false;
                }
            }
            else
            {
                panelCounter.IsVisible = false;
            }
        }

        /// <summary>
        /// Resets the count to 1, prints the label and returns true.
        /// </summary>
        private bool ComposeCounterInit()
        {
            composeCurCounts = 1;

            SetLabelCounts();

            return true;
        }

        private void SetLabelCounts()
        {
            labelCounts.Text = Util.AppendString(composeCurCounts, " / ", composeMaxCounts);
        }

        /// <summary>
        /// Steps down by one, never below 1.
        /// </summary>
        private void DownCounts<T>(T data)
        {
            if (composeCurCounts > 1)
            {
                composeCurCounts -= 1;

                ChangeComposeCount();
            }
        }

        /// <summary>
        /// Long press: down by ten, clamped at 1, so 7 becomes 1.
        /// </summary>
        private void DownTabCounts<T>(T data)
        {
            composeCurCounts -= 10;
            if (composeCurCounts < 1)
            {
                composeCurCounts = 1;
            }

            ChangeComposeCount();
        }

        /// <summary>
        /// Steps up by one, undone when ChangeComposeCount rejects it.
        /// </summary>
        private void UpCounts<T>(T data)
        {
            composeCurCounts += 1;

            if (ChangeComposeCount() == false)
            {
                composeCurCounts -= 1;
            }
        }

        /// <summary>
        /// Long press: up by ten, then back off one at a time until a count is accepted or 1 is
        /// reached. For example, from 3 with only the result cap limiting (cap 99, 92 owned,
        /// ResultCount 1), counts 13 down to 8 are rejected and 7 is kept.
        /// </summary>
        private void UpTabCounts<T>(T data)
        {
            composeCurCounts += 10;

            while (ChangeComposeCount() == false && composeCurCounts > 1)
            {
                composeCurCounts -= 1;
            }
        }

        /// <summary>
        /// Jumps to composeMaxCounts, restoring the previous count if it is rejected.
        /// </summary>
        public void MaxCounts()
        {
            int temp = composeCurCounts;

            composeCurCounts = composeMaxCounts;
            if (ChangeComposeCount() == false)
            {
                composeCurCounts = temp;
            }
        }

        /// <summary>
        /// Applies composeCurCounts to every wrapper and redraws. A count is rejected when there is
        /// no recipe, or when owned plus produced results would exceed the result's MaxCount (cap
        /// 99, 90 owned, ResultCount 1: 10 fails, 9 passes). It is also rejected when the target
        /// wrapper refuses it. Material shortfalls never reject a count: ComposeCount trims those
        /// reservations and ComposeItem reports them.
        /// </summary>
        private bool ChangeComposeCount()
        {
            if (recipe == null)
            {
                return false;
            }

            if (result_amount + recipe.ResultCount * composeCurCounts > result_data.MaxCount)
            {
                return false;
            }

            // Materials are rescaled only after the target accepts the count, and their own
            // results are not checked.
            if (target.ComposeCount(composeCurCounts) == true)
            {
                for (int i = 0, count = matList.Count; i < count; ++i)
                {
                    matList[i].ComposeCount(composeCurCounts);
                }

                SetLabelCounts();
                RefreshList();
                SetPrice();

                return true;
            }

            return false;
        }

        #endregion

        #region Unlock Recipe Function

        /// <summary>
        /// Asks the server for the unlocked-recipe list; the reply continues in OnGetUnlockRecipes.
        /// </summary>
        private void GetUnlockRecipes()
        {
            WebController.Instance.GetUnlockedRecipes(OnGetUnlockRecipes);
        }

        /// <summary>
        /// Stores the list only when the reply has the expected type, and builds the compose data
        /// either way.
        /// </summary>
        private void OnGetUnlockRecipes<T>(T data)
        {
            Res_RecipeUnlockedList res = data as Res_RecipeUnlockedList;
            if (res != null)
                Player.Instance.unlocked_recipes = res.recipe_indexes;

            SetComposeData();
        }

        #endregion

        #region Inner class

        /// <summary>
        /// Wraps one inventory stack and splits it into reservations. target_amount is for the item
        /// being composed, main_amount for the recipe's material need at the current count, and
        /// sub_amount for units chosen as sub-materials. default_main is the per-compose material
        /// quantity. The Is checks test these cumulatively against item_count, in that order.
        /// </summary>
        private class ComposeInventoryData
        {
            private int target_amount;
            private int main_amount;
            private int sub_amount;
            private int default_main;

            private InventoryData inven_data;
            private SDataItem item_data;

            public ComposeInventoryData(InventoryData inven)
            {
                inven_data = inven;
                // Static item data is looked up once here, and replacing InvenData later keeps it,
                // which holds when the new record has the same item index.
                item_data = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
            }

            public int TargetAmount { get { return target_amount; } }
            public int MainAmount { get { return main_amount; } }
            public int SubAmount { get { return sub_amount; } }
            public int DefaultMainAmount { get { return default_main; } }
            public InventoryData InvenData { get { return inven_data; } set { inven_data = value; } }
            public SDataItem ItemData { get { return item_data; } }

            /// <summary>
            /// For example, 5 held with target 1, main 2 and sub 2 passes all three checks; a third
            /// sub unit would fail only IsEnoughSub.
            /// </summary>
            public bool IsEnoughTarget { get { return (inven_data.item_count >= TargetAmount); } }
            public bool IsEnoughMain { get { return (inven_data.item_count >= (TargetAmount + MainAmount)); } }
            public bool IsEnoughSub { get { return (inven_data.item_count >= (TargetAmount + MainAmount + SubAmount)); } }

            public bool IsUsedForMain { get { return MainAmount > 0; } }
            /// <summary>
            /// True while at least one unit is unreserved.
            /// </summary>
            public bool IsUsableForSub { get { return InvenData.item_count > (TargetAmount + MainAmount + SubAmount); } }
            public bool IsUsedForSub { get { return SubAmount > 0; } }

            public void SetMainAmount(int amount)
            {
                default_main = amount;
            }

            /// <summary>
            /// Marks this wrapper as the target; only wrappers with a positive target_amount have
            /// it scaled in ComposeCount.
            /// </summary>
            public void UseTarget()
            {
                target_amount = 1;
            }

            /// <summary>
            /// Adds one sub unit while the stack exceeds main plus sub; the target reservation is
            /// not counted here. The list only shows stacks for which IsUsableForSub is true.
            /// </summary>
            public bool UseSub()
            {
                if (InvenData.item_count > (main_amount + sub_amount))
                {
                    ++sub_amount;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Drops one sub unit if any; the return value is false in every case.
            /// </summary>
            public bool UnUseSub()
            {
                if (sub_amount > 0)
                {
                    --sub_amount;
                }

                return false;
            }

            /// <summary>
            /// Unreserved units, shown as the xN count in the list.
            /// </summary>
            public int GetUsableAmount()
            {
                return InvenData.item_count - TargetAmount - MainAmount - SubAmount;
            }

            /// <summary>
            /// Scales reservations to count composes. The target reservation becomes count only on
            /// the target wrapper, and main_amount becomes default_main times count. A total above
            /// MaxCount restores the target reservation and returns false. When the stack cannot
            /// cover target, main and sub, the excess comes out of sub first; if sub cannot absorb
            /// it, sub is zeroed and main trimmed so target plus main equals the stock. Trimming
            /// still returns true.
            /// </summary>
            public bool ComposeCount(int count)
            {
                if (count < 1)
                {
                    return false;
                }

                int savedTargetAmout = TargetAmount;

                if (TargetAmount > 0)
                {
                    target_amount = count;
                }

                main_amount = default_main * count;

                // 타겟 + 메인의 총 개수가 최대 개수를 초과 할 경우
                if (TargetAmount + MainAmount > ItemData.MaxCount)
                {
                    target_amount = savedTargetAmout;
                    return false;
                }

                if (!IsEnoughSub)
                {
                    // For example, 6 held with target 1, main 2 and sub 4 gives an excess of 1, so
                    // sub drops to 3. With 5 held, target 2, main 4 and sub 1, the excess of 2
                    // exceeds sub, so sub becomes 0 and main becomes 4 - 1 = 3.
                    int leftAmount = TargetAmount + MainAmount + SubAmount - InvenData.item_count;
                    if (SubAmount > leftAmount)
                    {
                        sub_amount -= leftAmount;
                    }
                    else
                    {
                        sub_amount = 0;

                        leftAmount = TargetAmount + MainAmount - InvenData.item_count;
                        main_amount -= leftAmount;
                    }
                }

                return true;
            }
        }

        #endregion
    }
}
