/*
 * Runs a confirmation screen for disassembling items: it gathers unlocked owned items whose
 * disassemble reward index matches a chosen item, and lets the player pick up to ten of them.
 * Every candidate lives in invens with a selected flag. Selected entries get their own control in
 * the target panel. Unselected entries are shown in the own panel through a fixed pool of recycled
 * controls that OnVerticalChanged refills row by row while scrolling. After each change the price
 * label, the count label and the reward panel, which adds up reward amounts per reward index, are
 * refreshed. Confirming sends the selected items to the server, shows the rewards and then
 * rebuilds the lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ire
{
    public class DisassembleConfirm : MonoBehaviour
    {
        /// <summary>
        /// Wraps one inventory entry and its item table row together with a
        /// selected-for-disassembly flag. The flag starts false and is only changed by Disassemble
        /// and Cancel, so one instance can be kept as the key in target_controls while the player
        /// toggles it.
        /// </summary>
        private class DisassembleInventoryData
        {
            private bool disassemble;
            private BMNet.InventoryData inven_data;
            private SDataItem item_data;
            
            public DisassembleInventoryData(BMNet.InventoryData inven, SDataItem item)
            {
                this.inven_data = inven;
                this.item_data = item;
            }

            public bool IsDisassemble { get { return this.disassemble; } }
            public BMNet.InventoryData InvenData { get { return this.inven_data; } }
            public SDataItem ItemData { get { return this.item_data; } }

            public void Disassemble() { this.disassemble = true; }
            public void Cancel() { this.disassemble = false; }
        }

        /// <summary>
        /// Maximum number of items that can be selected at once. Toggle and AutoSelect stop adding
        /// at this value, and the count label shows it as the denominator, for example "3/10".
        /// </summary>
        private const int limit = 10;

        /// <summary>
        /// Panel that holds one control per selected item, keyed through target_controls.
        /// </summary>
        public dfScrollPanel target;
        /// <summary>
        /// Panel that shows unselected candidates through the recycled control pool.
        /// </summary>
        public dfScrollPanel own;
        /// <summary>
        /// Panel that shows one control per distinct reward item. It reuses its controls by
        /// position.
        /// </summary>
        public dfScrollPanel reward;
        public dfLabel price;
        public dfLabel maxcount;
        public RewardConfirm reward_confirm;
        /// <summary>
        /// The unselected subset of invens, in invens order. SelectOwnList rebuilds it, and scroll
        /// indexes point into it.
        /// </summary>
        private List<DisassembleInventoryData> owns = new List<DisassembleInventoryData>();
        /// <summary>
        /// All candidates for the current target, whether selected or not. It is null between Clear
        /// or OnCloseReward and the next SetInitializeData.
        /// </summary>
        private List<DisassembleInventoryData> invens;
        /// <summary>
        /// Gold cost of the current selection. It is raised and lowered by each item's
        /// DisassemblePrice.
        /// </summary>
        private int sum;
        /// <summary>
        /// Maps each selected entry to its control in the target panel, so deselecting can find and
        /// destroy that exact control.
        /// </summary>
        private Dictionary<DisassembleInventoryData, dfControl> target_controls = new Dictionary<DisassembleInventoryData, dfControl>();
        private List<dfControl> own_controls = new List<dfControl>();

        private UnityEngine.GameObject prefab;

        /// <summary>
        /// Number of rows the own panel has scrolled past. The first visible item index is stepline
        /// * cur_step.
        /// </summary>
        private int cur_step;
        /// <summary>
        /// Scroll offset treated as the bottom of the own panel. Reaching it within 1 pixel loads
        /// the next row.
        /// </summary>
        private float scroll_max;
        /// <summary>
        /// Number of rows kept in the own panel's control pool.
        /// </summary>
        private const int step = 5;
        /// <summary>
        /// Number of items per row. The pool therefore holds step * stepline = 15 controls.
        /// </summary>
        private const int stepline = 3;
        /// <summary>
        /// Set once a bottom-load finds no more items in owns. It blocks further loads until the
        /// view returns to the top.
        /// </summary>
        private bool end;
        /// <summary>
        /// Height of one row including flow padding. It is used to shift the scroll position by
        /// exactly one row after the pool is rotated.
        /// </summary>
        private int y_size;
        /// <summary>
        /// Number of currently selected items. It is kept in step with the IsDisassemble flags in
        /// invens.
        /// </summary>
        private int disassemble_amount;
        private SDataItem target_data;

        /// <summary>
        /// Entry point that opens the screen for one inventory item. target_data and prefab must be
        /// set before SetInitializeData, because it reads the target's reward index and adds prefab
        /// controls. SetLists needs invens to be built first.
        /// </summary>
        public void SetDisassembleData(BMNet.InventoryData target)
        {
            target_data = SystemDataMgr.Instance.ItemMgr.Find(target.item_index);
            prefab = ResourcesMgr.LoadResource("UI/Camp/DisassembleList") as UnityEngine.GameObject;
            SetInitializeData(target);
            
            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }

            SetLists();
            SetReward();
            // Subscribing here pairs with the unsubscribe in Clear. Calling this method again
            // without Clear would attach the handler twice.
            own.ScrollPositionChanged += OnVerticalChanged;
        }

        /// <summary>
        /// Rebuilds owns from invens by keeping only unselected entries. It is called after every
        /// selection change so the own panel's indexes stay correct.
        /// </summary>
        private void SelectOwnList()
        {
            owns.Clear();
            
            int count = this.invens.Count;
            for (int i = 0; i < count; i++)
            {
                DisassembleInventoryData inven = this.invens[i];
                if (inven.IsDisassemble == false)
                {
                    owns.Add(inven);
                }
            }
        }
        
        // target이랑 같은 테이블 인덱스만 찾아야됨
        private void SetInitializeData(BMNet.InventoryData target)
        {
            // Builds a fresh candidate list from the owned items in the target's category. It
            // skips locked items, items with no table row, and items with a different
            // DisassembleRewardIndex. It also resets sum before recounting.
            this.invens = new List<DisassembleInventoryData>();
            this.sum = 0;
            int disassemble_idx = target_data.DisassembleRewardIndex;
            List<BMNet.InventoryData> inven_list = Player.Instance.InvenMgr.GetOwnItemsByCategory(target_data.Category);
            int loop = inven_list.Count;
            for (int i = 0; i < loop; i++)
            {
                BMNet.InventoryData inven = inven_list[i];
                if (inven.is_lock == true) continue;

                SDataItem item = SystemDataMgr.Instance.ItemMgr.Find(inven.item_index);
                if (item == null || disassemble_idx != item.DisassembleRewardIndex) continue;
                DisassembleInventoryData inven_data = new DisassembleInventoryData(inven, item);

                // Only the entry that is the same object as target is selected up front, and only
                // if its state is none. When OnCloseReward passes null, no entry matches, so the
                // rebuilt list starts with nothing selected.
                if (inven == target && inven.item_state == (int)Def.eItemState.eIS_NONE)
                {
                    disassemble_amount++;
                    inven_data.Disassemble();
                    dfControl control = this.target.AddPrefab(this.prefab);
                    this.target_controls.Add(inven_data, control);
                    SetListData(inven_data, control);
                    // Assigned rather than added, because at most one entry is preselected here
                    // and sum was zeroed above.
                    this.sum = target_data.DisassemblePrice;
                }
                this.invens.Add(inven_data);
            }
            // Count label, for example "1/10" after the target item is preselected.
            maxcount.Text = Util.AppendString(disassemble_amount, '/', limit);
            price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(sum));
            // The price is shown red when the player cannot afford it, and in a gold colour
            // otherwise.
            if (sum > Player.Instance.Gold)
                price.Color = Color.red;
            else
                price.Color = new Color32(255, 194, 29, 255);
        }

        /// <summary>
        /// Click handler bound to list controls by SetListData. It flips one entry between selected
        /// and unselected. Selecting is refused with a toast when the item's state is not none or
        /// when limit items are already selected; in both cases nothing else changes. Otherwise the
        /// target panel, owns, the own pool, the labels and the reward panel are all rebuilt to
        /// match.
        /// </summary>
        public void Toggle<T>(T data)
        {
            // data is expected to be a DisassembleInventoryData, since that is what SetListData
            // stores in the binding.
            DisassembleInventoryData invenData = data as DisassembleInventoryData;
            if (invenData.IsDisassemble == true)
            {
                this.sum -= invenData.ItemData.DisassemblePrice;
                invenData.Cancel();
                disassemble_amount--;
            }
            else
            {
                // A nonzero item state is the same condition that shows the Equip marker in
                // SetListData.
                if(invenData.InvenData.item_state != (int)Def.eItemState.eIS_NONE)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("CANTSELECT"));
                    return;
                }

                if (disassemble_amount >= limit)
                {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("OVERCOUNTDISASSEMBLE"));
                    return;
                }

                invenData.Disassemble();
                disassemble_amount++;
                this.sum += invenData.ItemData.DisassemblePrice;

                if (CampMgr.Instance.IsTutorial)
                {
                    CampMgr.Instance.NextTutorialOverlay();
                }
            }

            // Keeps the target panel in step with the flag. A newly selected entry gets a control
            // if it has none. A deselected entry's control is removed from the map and its
            // GameObject destroyed.
            if (invenData.IsDisassemble == true)
            {
                dfControl control = null;
                if (this.target_controls.TryGetValue(invenData, out control) == false)
                {
                    control = this.target.AddPrefab(this.prefab);
                    this.target_controls.Add(invenData, control);
                }

                SetListData(invenData, control);
            }
            else
            {
                dfControl control = null;
                if (this.target_controls.TryGetValue(invenData, out control) == true)
                {
                    this.target_controls.Remove(invenData);
                    Destroy(control.gameObject);
                }
            }

            // owns must be recomputed before SetOwnList, because the pool reads owns by index.
            SelectOwnList();
            SetOwnList();

            maxcount.Text = Util.AppendString(disassemble_amount, '/', limit);
            price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(sum));
            if (sum > Player.Instance.Gold)
                price.Color = Color.red;
            else
                price.Color = new Color32(255, 194, 29, 255);

            // Reward totals are derived from the flags again rather than being adjusted one step
            // at a time.
            SetReward();

            target.OnMouseUp(new dfMouseEventArgs(target)); //업데이트 시점 나오게하기위함.
            own.OnMouseUp(new dfMouseEventArgs(own)); //업데이트 시점 나오게하기위함.
        }

        /// <summary>
        /// Long-press handler for list controls and click handler for reward icons. List entries
        /// pass their inventory record. Anything else, such as the table row bound in SetReward, is
        /// passed through unchanged.
        /// </summary>
        public void ViewInfo<T>(T data)
        {
            DisassembleInventoryData inven_data = data as DisassembleInventoryData;
            if (inven_data == null)
            {
                CampMgr.Instance.ItemInformation(data);
                return;
            }
            CampMgr.Instance.ItemInformation(inven_data.InvenData);
        }

        /// <summary>
        /// Initial fill of the own panel, used once per SetDisassembleData. Later refreshes go
        /// through SetOwnList.
        /// </summary>
        private void SetLists()
        {
            SelectOwnList();
            SetScrollList();
        }

        /// <summary>
        /// Refills every pooled control in the own panel from the current scroll row. Controls past
        /// the end of owns are hidden rather than removed.
        /// </summary>
        private void SetOwnList()
        {
            int loop = this.own.Controls.Count;
            // With stepline 3 and cur_step 2, the first control shows owns[6], the next owns[7],
            // and so on.
            int listStartIndex = stepline * this.cur_step;
            for (int i = 0; i < loop; i++)
            {
                dfControl control = this.own.Controls[i];
                if (SetScrollData(listStartIndex + i, control) == true)
                {
                    control.IsVisible = true;
                }
                else
                {
                    control.IsVisible = false;
                }
            }
            this.own.AutoArrange();
        }

        /// <summary>
        /// Rebuilds the reward panel from the selected entries in invens. It adds up
        /// DisassembleRewardAmount per DisassembleRewardIndex, so two selected items that both give
        /// reward 40, with amounts 3 and 2, produce one control showing "x5".
        /// </summary>
        private void SetReward()
        {
            UnityEngine.GameObject prefab = ResourcesMgr.LoadResource("UI/Camp/DisaasembleRewardList") as UnityEngine.GameObject;

            //INVENTORY에 있는 데이터중에 disassemble 셋팅된거에서 갯수가 몇개인지
            int disassemble_count = invens.Count;
            // Key is the reward item's table index, value is the total amount.
            Dictionary<int, int> target_reward_index_count = new Dictionary<int, int>();
            for (int i = 0; i < disassemble_count; i++)
            {
                DisassembleInventoryData data = invens[i];
                if (data.IsDisassemble == false) continue; // 디스어셈블 선택하지 않은것은 패스

                int value = 0;
                if (target_reward_index_count.TryGetValue(data.ItemData.DisassembleRewardIndex, out value) == true) //존재하면
                {
                    target_reward_index_count[data.ItemData.DisassembleRewardIndex] += data.ItemData.DisassembleRewardAmount;
                }
                else // 존재하지 않으면
                {
                    target_reward_index_count.Add(data.ItemData.DisassembleRewardIndex, data.ItemData.DisassembleRewardAmount);
                }
            }

            // idx counts the reward controls used, so existing controls are reused in order before
            // new ones are created.
            int idx = 0;
            Dictionary<int, int>.Enumerator enumerator = target_reward_index_count.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SDataItem data = SystemDataMgr.Instance.ItemMgr.Find(enumerator.Current.Key);

                dfControl control = null;
                // A control beyond the existing count is created from the prefab and made to
                // ignore signal events. Its icon still binds ViewInfo through ButtonDataBinding.
                if (this.reward.Controls.Count > idx)
                {
                    control = this.reward.Controls[idx];
                    control.IsVisible = true;
                }
                else
                {
                    control = this.reward.AddPrefab(prefab);
                    control.AllowSignalEvents = false; //UI관련 마우스 이벤트 발생 X
                }

                dfSprite background = control as dfSprite;
                background.SpriteName = Util.GetItemRarityFrame(data.Rarity);
                Color32 color = Util.GetItemGradeColor(data.Grade);

                int loop = control.Controls.Count;
                for (int i = 0; i < loop; i++)
                {
                    dfControl child = control.Controls[i];
                    switch (child.name)
                    {
                        case "Icon":
                            dfSprite icon = child as dfSprite;
                            icon.SpriteName = data.IconName;

                            ButtonDataBinding button = icon.GetComponent<ButtonDataBinding>();
                            // Binds the reward item's table row, which ViewInfo passes straight
                            // through because it is not a DisassembleInventoryData.
                            button.data = data;
                            button.click_binding = ViewInfo;
                            break;

                        case "Grade":
                            dfLabel grade = child as dfLabel;
                            grade.Text = Util.GetItemGradeString(data.Grade, 0);
                            grade.Color = color;
                            break;

                        case "Step":
                            if(data.Category == BMNet.ItemCategory.ITEM_WEAPON || data.Category == BMNet.ItemCategory.ITEM_ARMOUR)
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

                        case "Count":
                            dfLabel count = child as dfLabel;
                            count.Text = Util.AppendString("x",enumerator.Current.Value);
                            
                            break;
                    }
                }

                idx++;
            }

            int control_count = this.reward.Controls.Count;
            for (int i = idx; i < control_count; i++) //남은 부분들은 다 숨김
            {
                this.reward.Controls[i].IsVisible = false;
            }
        }

        /// <summary>
        /// Fills one list control from an entry and binds click to Toggle and long press to
        /// ViewInfo. Child controls are matched by name, and any child with an unknown name is left
        /// untouched.
        /// </summary>
        private void SetListData(DisassembleInventoryData inven, dfControl control)
        {
            ButtonDataBinding binding = control.GetComponent<ButtonDataBinding>();
            binding.click_binding = Toggle;
            binding.long_binding = ViewInfo;
            binding.data = inven;

            Color32 color = Util.GetItemGradeColor(inven.ItemData.Grade);
            int loop = control.Controls.Count;
            for (int i = 0; i < loop; i++)
            {
                dfControl child = control.Controls[i];
                switch (child.name)
                {
                    case "Name":
                        dfLabel name = child as dfLabel;
                        name.Text = Util.LocalizedNameString(inven.ItemData.Localize);
                        name.Color = color;
                        break;
                    case "Icon":
                        dfSprite icon = child as dfSprite;
                        icon.SpriteName = inven.ItemData.IconName;
                        break;
                    case "Background":
                        dfSprite background = child as dfSprite;
                        background.SpriteName = Util.GetItemRarityFrame(inven.ItemData.Rarity);
                        break;
                    case "Grade":
                        dfLabel grade = child as dfLabel;
                        // The grade text for a list entry includes the inventory copy's
                        // transcendence level, while reward icons pass 0.
                        grade.Text = Util.GetItemGradeString(inven.ItemData.Grade, inven.InvenData.transcendence_level);
                        grade.Color = color;
                        break;
                    case "Step":
                        if (inven.ItemData.Category == BMNet.ItemCategory.ITEM_WEAPON || inven.ItemData.Category == BMNet.ItemCategory.ITEM_ARMOUR)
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
                    case "Equip":
                        // The Equip marker shows for any item whose state is not none. Toggle and
                        // AutoSelect refuse to select such items.
                        child.IsVisible = inven.InvenData.item_state != (int)Def.eItemState.eIS_NONE;
                        break;
                }
            }
        }

        #region 버튼 이벤트
        /// <summary>
        /// Button handler that asks for confirmation. If any socket in the entries of invens has a
        /// nonzero index, the LOSTSHARD warning is shown instead of the normal confirmation. Both
        /// popups report to OnConfirmDisAssemble, and nothing happens when invens is empty.
        /// </summary>
        public void DisAssembleItem()
        {
            //쉐어드 확인
            int count = invens.Count;

            if (count > 0)
            {
                //분해 할 아이템들 착용한 소켓이 있는지
                for (int i = 0; i < count; i++)
                {
                    BMNet.InventoryData inven = invens[i].InvenData;

                    int socket_count = inven.items_socket.Count;
                    for (int j = 0; j < socket_count; j++)
                    {
                        // The first nonzero socket found is enough. The method returns so only one
                        // popup opens.
                        if (inven.items_socket[j].socket_index != 0)
                        {
                            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmDisAssemble);
                            SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find("LOSTSHARD");
                            popup.SetData(data.Name, data.Contents);

                            return;
                        }
                    }
                }

                SDataLocalize localize_data = SystemDataMgr.Instance.LocalizeMgr.Find("DISASSEMBLECONFIRM");
                Popup disassemble_popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmDisAssemble);
                disassemble_popup.SetData(localize_data.Name, localize_data.Contents, localize_data.Name);
            }
        }

        /// <summary>
        /// Runs only when the player accepts the popup. It sends every selected entry, converted to
        /// item data, in a single request.
        /// </summary>
        private void OnConfirmDisAssemble(bool is_ok)
        {
            if (is_ok == true)
            {
                List<BMNet.ItemData> items = new List<BMNet.ItemData>();

                int count = invens.Count;
                for (int i = 0; i < count; i++)
                {
                    DisassembleInventoryData inven = invens[i];
                    if (inven.IsDisassemble)
                    {
                        items.Add(inven.InvenData.ToItemData());
                    }
                }

                WebController.Instance.DisAssembleItem(items, OnDisAssembleItem<object>);
            }
        }

        /// <summary>
        /// Server response handler. It refreshes player data first, then shows the items received
        /// from the response and hands OnCloseReward to the reward dialog to run when it closes.
        /// </summary>
        private void OnDisAssembleItem<T>(T data)
        {
            CampMgr.Instance.SetPlayerData();

            BMNet.Res_DisAssembleItem type = data as BMNet.Res_DisAssembleItem;
            reward_confirm.Init(type.items_get, OnCloseReward);

            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }
        }

        /// <summary>
        /// Resets the screen after rewards are dismissed, keeping target_data, prefab and the own
        /// panel's control pool. The target and reward panels are emptied, and then the candidate
        /// list is rebuilt with no preselection, because the disassembled items are no longer in
        /// the inventory data refreshed by SetPlayerData.
        /// </summary>
        private void OnCloseReward()
        {
            owns.Clear();
            if (invens != null)
            {
                invens.Clear();
            }

            invens = null;
            target_controls.Clear();

            target.ScrollToTop();
            own.ScrollToTop();
            reward.ScrollToLeft();

            // The own panel is left in place so the pooled controls and scroll_max from
            // SetScrollList stay valid. SetOwnList then refills or hides them.
            Util.AllRemoveChildControl(target);
            Util.AllRemoveChildControl(reward);

            cur_step = 0;
            disassemble_amount = 0;

            SetInitializeData(null);
            SelectOwnList();
            SetOwnList();
            SetReward();

            if (CampMgr.Instance.IsTutorial)
            {
                CampMgr.Instance.NextTutorialOverlay();
            }

            dfGUIManager.RefreshAll();
        }

        /* 일괄선택 */
        public void AutoSelect()
        {
            // Batch-select button. It walks invens in order and selects each entry whose state is
            // none and whose Grade is 5 or lower, stopping once limit is reached. An entry that
            // already has a target control is only redrawn, so it is not counted or charged a
            // second time.
            int max = this.invens.Count;
            for (int i = 0; i < max; i++)
            {
                if (disassemble_amount >= limit)
                {
                    break;
                }

                DisassembleInventoryData invenData = this.invens[i];
                if (invenData.InvenData.item_state == (int)Def.eItemState.eIS_NONE && invenData.ItemData.Grade <= 5)
                {
                    dfControl control = null;
                    // target_controls is used as the test for being already selected, since every
                    // selected entry has a control there.
                    if (this.target_controls.TryGetValue(invenData, out control) == false)
                    {
                        control = this.target.AddPrefab(this.prefab);
                        this.target_controls.Add(invenData, control);

                        invenData.Disassemble();

                        disassemble_amount++;
                        this.sum += invenData.ItemData.DisassemblePrice;
                    }
                    SetListData(invenData, control);
                }
            }
            
            maxcount.Text = Util.AppendString(disassemble_amount, '/', limit);
            price.Text = Util.AppendString(Util.SpriteMarkup("Icon_Gold"), Util.ConvertNumberForm(sum));
            if (sum > Player.Instance.Gold)
                price.Color = Color.red;
            else
                price.Color = new Color32(255, 194, 29, 255);

            SetReward();
            SelectOwnList();
            SetOwnList();
        }

        #endregion
        /// <summary>
        /// Full teardown that undoes SetDisassembleData. It empties all three panels, including the
        /// own pool, resets the counters and scroll state, unsubscribes the scroll handler, and
        /// drops prefab and target_data, so SetDisassembleData must run again before any other
        /// member is used.
        /// </summary>
        public void Clear()
        {
            owns.Clear();
            if (invens != null) { invens.Clear(); }
            invens = null;
            target_controls.Clear();
            own_controls.Clear();

            target.ScrollToTop();
            own.ScrollToTop();
            reward.ScrollToLeft();

            Util.AllRemoveChildControl(target);
            Util.AllRemoveChildControl(own);
            Util.AllRemoveChildControl(reward);

            cur_step = 0;
            scroll_max = 0;
            sum = 0;
            disassemble_amount = 0;

            own.ScrollPositionChanged -= OnVerticalChanged;
            prefab = null;
            target_data = null;
        }

        /// <summary>
        /// Creates the fixed pool of step * stepline controls in the own panel, fills those that
        /// have data, and works out the bottom scroll offset. Control events are turned off on
        /// these pooled controls.
        /// </summary>
        private void SetScrollList()
        {
            end = false;
            int count = 0;
            int max = step * stepline;
            while (count < max)
            {
                dfControl control = own.AddPrefab(this.prefab);
                control.ZOrder = count;
                control.AllowSignalEvents = false;
                this.own_controls.Add(control);

                if (SetScrollData(count + cur_step, control) == false)
                {
                    control.IsVisible = false;
                }

                count++;
                
                // Every control adds one item height plus flow padding. After 15 controls,
                // dividing by stepline gives the height of 5 rows.
                this.y_size = (int)control.Height + this.own.FlowPadding.top + this.own.FlowPadding.bottom;
                scroll_max += y_size;
            }

            // From the total height of the pooled rows, the visible panel height is subtracted,
            // after adjusting by the scroll padding and flow padding and 1 pixel, to get the
            // offset at which the last pooled row is fully shown.
            scroll_max /= stepline;
            scroll_max -= own.Height - (own.ScrollPadding.top + own.ScrollPadding.bottom) + (own.FlowPadding.top + own.FlowPadding.bottom) + 1f;
            //스크롤 최대 = 아이템 갯수 * 높이 - 영영
        }

        /// <summary>
        /// Fills control with owns[i] and returns true, or returns false without touching it when i
        /// is past the end of owns.
        /// </summary>
        private bool SetScrollData(int i, dfControl control)
        {
            if (i >= owns.Count)
                return false;

            DisassembleInventoryData inven = owns[i];
            SetListData(inven, control);
            
            return true;
        }

        /// <summary>
        /// Scroll handler that rotates the fixed pool instead of creating controls. At the bottom
        /// it moves the first three controls to the end with the next row's items and shifts the
        /// view up one row. At the top it moves the last three controls to the front with the
        /// previous row's items and shifts the view down one row, so the visible items stay in
        /// place.
        /// </summary>
        private void OnVerticalChanged(dfControl control, Vector2 pos)
        {
            if (Mathf.Abs(scroll_max - pos.y) <= 1f)
            {
                if (end == false)
                {
                    // The row just below the pool. With cur_step 2, step 5 and stepline 3 it loads
                    // owns[21], owns[22] and owns[23].
                    int listStartIndex = stepline * (this.cur_step + step);
                    for (int i = 0; i < stepline; i++)
                    {
                        // Index 0 is taken on every pass because BringToFront moves the filled
                        // control out of the first slot.
                        dfControl first = own.Controls[0];
                        if (SetScrollData(listStartIndex + i, first) == true)
                        {
                            first.IsVisible = true;
                            first.BringToFront();
                        }
                        else
                        {
                            end = true;
                            // If the very first item of the new row is missing, nothing has been
                            // moved yet, so the method returns without shifting the scroll or
                            // changing cur_step. A partly filled row is kept, with its empty
                            // controls hidden.
                            if (i == 0)
                            {
                                return;
                            }
                            first.BringToFront();
                            first.IsVisible = false;
                        }
                    }

                    cur_step++;
                    // Shifting the view by one row keeps the items the player was looking at in
                    // the same place after the rotation.
                    own.ScrollPosition -= new Vector2(0, y_size);
                }
            }
            else if (pos.y <= 1f)
            {
                // Returning to the top allows bottom loads again.
                end = false;
                if (cur_step > 0)
                {
                    // The last item of the row just above the pool. With cur_step 2 it refills
                    // from owns[5] down to owns[3], and each filled control is sent to the front
                    // of the order.
                    int listStartIndex = stepline * cur_step - 1;

                    for (int i=0;i<stepline;i++)
                    {
                        if(listStartIndex - i >= 0)
                        {
                            dfControl last = own.Controls[own.Controls.Count - 1];
                            last.IsVisible = true;
                            if (SetScrollData(listStartIndex - i, last) == true)
                            {
                                last.SendToBack();
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    cur_step--;
                    // Mirrors the bottom case: after prepending a row, the view moves down by one
                    // row height.
                    own.ScrollPosition += new Vector2(0, y_size);
                }
            }

            own.AutoArrange();
        }
    }
}
