/*
 * Runs the premium shop section. ViewSection asks the server for the player's shop state, and
 * OnGetShopInfo stores the purchase records and starts the mileage countdown. LoadShopData then
 * fills the premium-shop and package tables from asset bundles before Init builds the view.
 * IsBlinded and IsBuyable compare a table row with the player's record for the same index.
 * Purchases go through cur_item, which ViewItemInfo sets before its popup calls BuyItem; server
 * replies merge into products and open a reward view. A separate panel lists pending store
 * payments that can be reissued, and Clear stops coroutines and empties the loaded tables.
 */
using BMNet;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ire
{
    public class Shop : Section
    {
        public ShopReward reward;
        public DetailRewardConfirm detailReward;
        public dfLabel mileageTimer;
        public dfLabel mileage;
        public ItemPreview item_preview;
        public dfControl item_info;
        public TabController controller;

        public dfPanel paymentPanel;
        public dfScrollPanel paymentList;
        public dfButton paymentButton;

        // buy
        private SDataPremiumShop cur_item;
        /// <summary>
        /// Tab last reported through SelectTab. After a purchase its Reset redraws the products,
        /// and its ZOrder is kept as the start tab while a reward view covers the shop.
        /// </summary>
        private ShopTabControl tab_control;
        /// <summary>
        /// Per-product purchase records sent by the server, keyed by table index. Each shop info
        /// reply replaces the list, purchase replies update one entry in place or append it, and
        /// GetBought searches it. It is only set once a shop info reply has arrived.
        /// </summary>
        private List<ShopProductData> products;
        /// <summary>
        /// Row prefab for the pending-payment list, loaded in Init and released in Clear.
        /// </summary>
        private GameObject retrievePrefab;

        /// <summary>
        /// Seconds left on the mileage timer; CheckMileageTime counts it down.
        /// </summary>
        private int remain_sec;

        /// <summary>
        /// Table index of a product the shop should open on. Init maps that product's category to a
        /// start tab, and zero means no preselection.
        /// </summary>
        private int initialForCollect;
        public int InitialForCollect
        {
            get { return initialForCollect; }
            set { initialForCollect = value; }
        }

        protected override void Awake()
        {
            // Hidden before base.Awake so the payment panel never shows until OnGetPaymentProducts
            // finds a waiting payment.
            paymentPanel.IsVisible = false;

            base.Awake();
        }

        protected override void Init()
        {
            if (!root.activeSelf)
            {
                root.SetActive(true);
            }

            paymentPanel.IsVisible = false;
            paymentButton.IsVisible = true;
            // Loaded before GetPaymentProducts because OnGetPaymentProducts adds instances of this
            // prefab to paymentList.
            retrievePrefab = ResourcesMgr.LoadResource("UI/Camp/PaymentProductList") as GameObject;
            GetPaymentProducts();

            SetMileage();
            if (initialForCollect != 0)
            {

               
            
              // Init runs from LoadShopData after PremiumMgr.Initialize, so the table is filled at
              // this point. For example, a WASTELAND product opens tab 3. Categories not listed
              // leave StartTab as it was.
              SDataPremiumShop sDataPremiumShop =  SystemDataMgr.Instance.PremiumMgr.Find(initialForCollect);
              switch (sDataPremiumShop.Category)
              {
                  case PremiumShopCategory.EXTINCTION:
                       controller.StartTab = 1;
                       break;
                  case PremiumShopCategory.WASTELAND:
                       controller.StartTab = 3;
                        break;
                   case PremiumShopCategory.TEMPLE:
                       controller.StartTab  = 5;
                       break;
                   case PremiumShopCategory.ACT:
                       controller.StartTab = 4;
                      break;
                  case PremiumShopCategory.RACE:
                             controller.StartTab = 2;
                     break;
               
              }


            }

            this.panel.IsVisible = true;
            base.Init();

            // Re-enables the close control that ViewSection disabled while the server request and
            // bundle loading ran.
            CampMgr.Instance.EnableClose(true);
        }

        private void SetMileage()
        {
            mileage.Text = string.Format(Util.LocalizedNameString("EXTINCTIONMILEAGE"), Util.ConvertNumberForm(Player.Instance.Mileage));
        }

        /// <summary>
        /// Linear search of products by table index. Returns null when the player has no record for
        /// that index.
        /// </summary>
        public ShopProductData GetBought(int index)
        {            
            for (int i = 0, count = products.Count; i < count; i++) {
                ShopProductData product = products[i];
                if (index == product.index) {
                    return product;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the record's buy_count, or 0 when there is no record.
        /// </summary>
        public int GetBoughtAmount(ShopProductData product, int index)
        {                        
            if (product != null) {
                return product.buy_count;
            }
            return 0; 
        }

        /// <summary>
        /// True means the row is hidden. Checks run in order. Rows not on sale are always hidden,
        /// and beginner sales are always shown. A reached buy limit hides the row, except for
        /// LIMIT_EVOLVE and SALE_LIMITED_TIME; for example, LimitBuyCount 3 with buy_count 3 hides
        /// it.
        /// </summary>
        public bool IsBlinded(ShopProductData product, SDataPremiumShop shop)
        {
            if (!shop.Sell) return true;

            if (shop.SubCategory == PremiumShopSubCategory.SALE_BEGINNER)
            {
                return false;
            }

            if (shop.LimitBuyCount != 0)
            {
                if (shop.SubCategory != PremiumShopSubCategory.LIMIT_EVOLVE && shop.SubCategory != PremiumShopSubCategory.SALE_LIMITED_TIME && product != null && product.buy_count >= shop.LimitBuyCount)
                {
                    return true;
                }
            }

            // Hides a row once its prerequisite product has a record. This applies only when this
            // product has its own record and is not a LIMIT_EVOLVE or SALE_LIMITED_TIME row.
            if (shop.MustBuyIndex != 0)
            {
                if (shop.SubCategory != PremiumShopSubCategory.LIMIT_EVOLVE && shop.SubCategory != PremiumShopSubCategory.SALE_LIMITED_TIME && product != null)
                {
                    ShopProductData mustBuyProduct = GetBought(shop.MustBuyIndex);
                    if (mustBuyProduct != null)
                    {
                        return true;
                    }
                }
            }

            // The EXP window is inclusive. With StartBuyExp 100 and EndBuyExp 500, EXP 99 or 501
            // hides the row, while 100 and 500 keep it.
            if (shop.StartBuyExp > Player.Instance.EXP || shop.EndBuyExp < Player.Instance.EXP)
            {
                return true;
            }

            // Sale dates are OLE Automation dates (days as a double), compared against the local
            // current time.
            double currentTime = System.DateTime.Now.ToOADate();
            if (shop.SaleStartDate > currentTime || shop.SaleEndDate < currentTime)
            {
                // 판매 시작일이 안되거나 끝난 경우
                return true;
            }

            return false;
        }

        public bool IsBought(int index)
        {
            return IsBought(GetBought(index));
        }

        /// <summary>
        /// A product counts as bought while a record exists and its re-buy date, converted to local
        /// time, is still in the future.
        /// </summary>
        public bool IsBought(ShopProductData product)
        {
            if (product != null && product.re_buy_date.ToLocalTime() > System.DateTime.Now) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Differs from IsBlinded in several ways. It has no Sell check, and the buy limit applies
        /// to every subcategory. An unexpired re-buy date blocks only when FreeTimer is 0, and the
        /// EXP window is checked only when StartBuyExp is at least 0. A prerequisite must have a
        /// record whose re-buy date has not passed.
        /// </summary>
        public bool IsBuyable(ShopProductData product, SDataPremiumShop shop)
        {
            if (shop.SubCategory == PremiumShopSubCategory.SALE_BEGINNER)
            {
                return true;
            }

            // One snapshot of the current time, so every date check below uses the same moment.
            var check = System.DateTime.Now;

            if (product != null){
                if (shop.LimitBuyCount != 0) {
                    if (product.buy_count >= shop.LimitBuyCount) {
                        return false;
                    }
                }

                if (shop.FreeTimer == 0) {
                    if (product.re_buy_date.ToLocalTime() > check) {
                        return false;
                    }
                }
            }

            if (shop.StartBuyExp >= 0) {
                if (shop.StartBuyExp > Player.Instance.EXP || shop.EndBuyExp < Player.Instance.EXP) {
                    return false;
                }
            }

            if (shop.MustBuyIndex != 0) {
                ShopProductData mustBuyProduct = GetBought(shop.MustBuyIndex);
                if (mustBuyProduct == null) {
                    return false;
                }

                // A prerequisite whose re-buy date has already passed counts as not held.
                if (mustBuyProduct.re_buy_date.ToLocalTime() <= check) {
                    return false;
                }
            }

            double currentTime = check.ToOADate();
            if (shop.SaleStartDate > currentTime || shop.SaleEndDate < currentTime)
            {
                // 판매 시작일이 안되거나 끝난 경우
                return false;
            }

            return true;
        }

        public void SelectTab(ShopTabControl control)
        {
            tab_control = control;
        }

        public override void ViewSection()
        {         
            CampMgr.Instance.EnableClose(false);
            // Close stays disabled until Init re-enables it after the data has loaded.
            WebController.Instance.GetShopInfo(OnGetShopInfo);
        }

        private void OnGetShopInfo<T>(T data)
        {
            // Drops the reply if the player has moved to another section while the request was
            // pending.
            if (CampMgr.Instance.CurSection == this) {
                Res_MyShopInfo response = data as Res_MyShopInfo;

                remain_sec = response.mileage_remain_sec;
                StartCoroutine(CheckMileageTime());

                products = response.product_data;

                StartCoroutine(LoadShopData());
            }
        }

        private IEnumerator LoadShopData()
        {
            string data_key = "premiumshop.telrenix";
            // Each bundle is loaded, read into its manager and unloaded in turn. Init runs only
            // after both tables are initialized.
            yield return ResourcesMgr.LoadAssetBundle(data_key);
            var premium_shop = ResourcesMgr.GetAssetBundle(data_key, "SystemData_PremiumShop") as SystemData_PremiumShop;
            SystemDataMgr.Instance.PremiumMgr.Initialize(premium_shop.data);
            ResourcesMgr.UnloadAssetBundle(data_key);
            
            data_key = "package.telrenix";
            yield return ResourcesMgr.LoadAssetBundle(data_key);
            var package = ResourcesMgr.GetAssetBundle(data_key, "SystemData_Package") as SystemData_Package;
            SystemDataMgr.Instance.PackageMgr.Initialize(package.data);
            ResourcesMgr.UnloadAssetBundle(data_key);
            
            Init();                       
        }

        /// <summary>
        /// Updates the label once per wait. It waits out the seconds part while the minutes
        /// component is above 1, otherwise one second at a time. Trace from 185 s: 3m5s waits 5,
        /// 3m0s waits 1, 2m59s waits 59, 2m0s waits 1, then 1m59s ticks every second. Minutes is
        /// only the minutes component, so 1h0m30s also ticks per second. The final line shows the
        /// zero state.
        /// </summary>
        private IEnumerator CheckMileageTime()
        {
            string format = Util.LocalizedContentsString("EXTINCTIONMILEAGE");
            TimeSpan time = TimeSpan.FromSeconds(remain_sec);
            while (remain_sec > 0)
            {
                mileageTimer.Text = string.Format(format, Util.ConvertDetailCutTimeString(time));
                if (time.Minutes > 1)
                {
                    int sec = time.Seconds;
                    if (sec > 0)
                    {
                        yield return new WaitForSeconds(sec);
                        remain_sec -= sec;
                    }
                    else
                    {
                        yield return new WaitForSeconds(1);
                        remain_sec -= 1;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(1);
                    remain_sec -= 1;
                }
                time = TimeSpan.FromSeconds(remain_sec);
            }
            mileageTimer.Text = string.Format(format, Util.ConvertDetailCutTimeString(time));
        }

        /// <summary>
        /// Zeroing remain_sec and stopping coroutines keeps the old countdown from running next to
        /// the one OnRefreshInfo starts.
        /// </summary>
        public void Refresh()
        {
            remain_sec = 0;
            StopAllCoroutines();

            WebController.Instance.GetShopInfo(OnRefreshInfo);
        }

        /// <summary>
        /// Works like OnGetShopInfo but keeps the loaded tables and redraws the current tab instead
        /// of rerunning Init.
        /// </summary>
        private void OnRefreshInfo<T>(T data)
        {
            if (CampMgr.Instance.CurSection == this)
            {
                Res_MyShopInfo response = data as Res_MyShopInfo;

                remain_sec = response.mileage_remain_sec;
                StartCoroutine(CheckMileageTime());

                products = response.product_data;

                if (tab_control != null)
                {
                    tab_control.Reset();
                }
            }
        }

        /// <summary>
        /// Stops the timer and any bundle loading, empties both tables and resets the reward views.
        /// StartTab goes back to 0 so the next opening starts on the first tab unless
        /// initialForCollect picks another.
        /// </summary>
        protected override void Clear()
        {
            retrievePrefab = null;
            remain_sec = 0;

            StopAllCoroutines();
            SystemDataMgr.Instance.PremiumMgr.Clear();
            SystemDataMgr.Instance.PackageMgr.Clear();

            reward.Clear();
            detailReward.Clear();

            controller.StartTab = 0;

            cur_item = null;

            base.Clear();
        }

        /// <summary>
        /// Purchase popup callback; cur_item must already be set by ViewItemInfo. Free-timer items
        /// skip the price check when there is no record or the re-buy date has passed. Otherwise
        /// the balance of the item's currency is compared with BuyPrice. For example, Gold 900
        /// against BuyPrice 1000 shows the shortage toast and sends no request.
        /// </summary>
        public void BuyItem(bool is_ok) {
            if (!is_ok) return;

            Player player = Player.Instance;
            if (player == null) return;

            ShopProductData bought = GetBought(cur_item.Index);

            if (cur_item.SubCategory == PremiumShopSubCategory.SALE_FREE_TIMER)
            {
                if ((bought == null || bought.re_buy_date.ToLocalTime() < System.DateTime.Now))
                {
                    ConfirmBuyItem();
                    return;
                }
            }

            if (cur_item.BuyType == TradeType.BONE) {
                if (player.Bone >= cur_item.BuyPrice) {
                    ConfirmBuyItem();
                } else {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
                }
            } else if (cur_item.BuyType == TradeType.GOLD) {
                if (player.Gold >= cur_item.BuyPrice) {
                    ConfirmBuyItem();
                } else {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
                }
            } else if (cur_item.BuyType == TradeType.GEM) {
                if (player.Gem >= cur_item.BuyPrice) {
                    ConfirmBuyItem();
                } else {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                }
            } else if (cur_item.BuyType == TradeType.MILEAGE) {
                if (player.Mileage >= cur_item.BuyPrice) {
                    ConfirmBuyItem();
                } else {
                    CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMILEAGE"));
                }
            } else if (cur_item.BuyType == TradeType.PAYMENT) {
                // Players not connected to SNS see a warning popup first, and ConfirmPurchase
                // starts the purchase only if they accept.
                if (!GameCore.IsSNSConnected())
                {
                    Popup popup = PopupMgr.AddPopup(PopupType.TWO, ConfirmPurchase);
                    SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find("GOOGLEGUESTPAYINGWARNING");
                    popup.SetData(new string[]{ data.Name, data.Contents });
                    return;
                }
                player.InAppPurchaseMgr.Purchase(cur_item.Index, OnPurchase);
            }
        }

        private void ConfirmPurchase(bool is_ok)
        {
            if(is_ok) Player.Instance.InAppPurchaseMgr.Purchase(cur_item.Index, OnPurchase);
        }

        /// <summary>
        /// Replaces the matching record in products or appends it. One reward item opens the detail
        /// view, which calls OnCloseReward; several open the reward list. Either way the shop panel
        /// is hidden and the current tab is stored as the start tab. Unlike OnBuyItem, the tab is
        /// reset whether or not rewards came back.
        /// </summary>
        private void OnPurchase(Res_InAppPurchase res) {
            
            if (res.get_data != null) {
                bool found = false;

                for (int i = 0, count = products.Count; i < count; i++) {
                    if (products[i].index == res.get_data.index) {
                        products[i] = res.get_data;
                        found = true;
                        break;
                    }
                }

                if (!found) {
                    products.Add(res.get_data);
                }
            }

            if (res.items != null && res.items.Count > 0) {
                if (res.items.Count == 1) {
                    detailReward.Init(Util.LocalizedNameString(cur_item.Index.ToString()), res.items[0], OnCloseReward);
                } else {
                    reward.Set(cur_item, res.items);
                }

                panel.IsVisible = false;
                // Hide
                controller.StartTab = (byte)tab_control.ZOrder;
            }

            tab_control.Reset();            
            SetMileage();
        }

        /// <summary>
        /// Same as accepting the purchase popup for the current cur_item.
        /// </summary>
        public void AddBuyItem() {
            BuyItem(true);
        }
        
        /// <summary>
        /// Merges the returned record and refreshes player data and mileage before showing rewards.
        /// When rewards are shown, the tab reset waits until CloseReward or OnCloseReward restores
        /// the panel.
        /// </summary>
        private void OnBuyItem<T>(T data)
        {
            Res_PremiumShopBuyItem response = data as Res_PremiumShopBuyItem;

            if (response.get_data != null) {
                bool found = false;

                for (int i = 0, count = products.Count; i < count; i++) {
                    if (products[i].index == response.get_data.index) {
                        products[i] = response.get_data;

                        found = true;
                        break;
                    }
                }

                if (!found) {
                    products.Add(response.get_data);
                }
            }

            CampMgr.Instance.SetPlayerData();
            SetMileage();

            if (response.reward_items != null && response.reward_items.Count > 0) {
                if (response.reward_items.Count == 1) {
                    detailReward.Init(Util.LocalizedNameString(cur_item.Index.ToString()), response.reward_items[0], OnCloseReward);
                } else {
                    reward.Set(cur_item, response.reward_items);
                }

                panel.IsVisible = false;
                // Hide
                controller.StartTab = (byte)tab_control.ZOrder;
            } else {
                tab_control.Reset();
            }
        }

        /// <summary>
        /// Undoes the hiding done when the multi-item reward list opened.
        /// </summary>
        public void CloseReward()
        {
            panel.IsVisible = true;

            reward.Close();
            tab_control.Reset();            
        }

        private void OnCloseReward()
        {
            panel.IsVisible = true;
            tab_control.Reset();
        }

        public void ConfirmBuyItem() {
            WebController.Instance.BuyPremiumItem(cur_item.Index, OnBuyItem);
        }

        /// <summary>
        /// Expects an int array. Registers UnViewItem as the close action so the camp close control
        /// dismisses the preview.
        /// </summary>
        public void PreviewItem<T>(T data)
        {
            this.item_preview.View(data as int[]);
            CampMgr.Instance.SetCloseAction(UnViewItem);
        }

        public void UnViewItem()
        {
            cur_item = null;
            item_preview.UnView();
        }

        /// <summary>
        /// Stores the row as cur_item, which BuyItem reads when the popup answers.
        /// </summary>
        public void ViewItemInfo<T>(T data)
        {
            cur_item = data as SDataPremiumShop;
            Popup item_info = PopupMgr.AddPopup(PopupType.PREMIUMSHOP, BuyItem);
            item_info.SetData(cur_item);
        }

        public void GetPaymentProducts()
        {
            Player.Instance.InAppPurchaseMgr.RetrieveProducts(OnGetPaymentProducts);
        }

        /// <summary>
        /// A null list means no store data, so the panel and button are hidden. Every entry gets a
        /// row, but only INITIATED entries count as waiting. The panel is shown only when at least
        /// one payment is waiting; otherwise ClosePaymentProducts clears the rows.
        /// </summary>
        private void OnGetPaymentProducts(List<GooglePurchaseTemplate> list)
        {
            if (list == null)
            {
                ClosePaymentProducts();

                paymentButton.IsVisible = false;
                return;
            }

            int waitCount = 0;
            for (int i = 0, count = list.Count; i < count; i++)
            {
                GooglePurchaseTemplate purchase = list[i];
                if (purchase.State == GooglePurchaseState.INITIATED)
                {
                    waitCount++;
                }

                // Maps the store SKU to a premium-shop table index.
                int index = Convert.ToInt32(Player.Instance.InAppPurchaseMgr.PIDToIndex(purchase.SKU));
                SDataPremiumShop data = SystemDataMgr.Instance.PremiumMgr.Find(index);

                dfControl item = paymentList.AddPrefab(retrievePrefab);
                for (int j = 0, iCount = item.Controls.Count; j < iCount; j++)
                {
                    dfControl child = item.Controls[j];
                    // Row children are matched by name; children with other names are left
                    // untouched.
                    switch (child.name)
                    {
                        case "Icon":
                            {
                                dfSprite sprite = child as dfSprite;
                                sprite.SpriteName = data.IconName;
                                break;
                            }
                        case "ItemName":
                            {
                                dfLabel label = child as dfLabel;
                                label.Text = Util.LocalizedNameString(index.ToString());
                                break;
                            }
                        case "Time":
                            {
                                dfLabel time = child as dfLabel;
                                // purchase.Time is milliseconds since the Unix epoch. The value is
                                // treated as UTC and shown in local time.
                                time.Text = new DateTime(1970, 1, 1).AddMilliseconds(purchase.Time).ToLocalTime().ToString();
                                break;
                            }
                        case "Receive":
                            {
                                ButtonDataBinding button = child.GetComponent<ButtonDataBinding>();
                                button.click_binding = GetPaymentProduct;
                                // The table index rides on the button, so GetPaymentProduct
                                // receives it on click.
                                button.data = index;
                                break;
                            }
                    }
                }
            }

            if (waitCount > 0)
            {
                CampMgr.Instance.SetCloseAction(ClosePaymentProducts);

                paymentPanel.IsVisible = true;
                paymentButton.IsVisible = true;
            }
            else
            {
                ClosePaymentProducts();
            }
        }

        /// <summary>
        /// Clears and hides the list, then queries the store again so the button reappears if any
        /// payment is still INITIATED.
        /// </summary>
        private void ClosePaymentProducts()
        {
            Util.AllRemoveChildControl(paymentList);
            paymentPanel.IsVisible = false;
            paymentButton.IsVisible = false;
            Player.Instance.InAppPurchaseMgr.RetrieveProducts(OnClosePaymentProducts);
        }

        private void OnClosePaymentProducts(List<GooglePurchaseTemplate> list)
        {
            if (list == null)
            {
                paymentButton.IsVisible = false;
                return;
            }
            for (int i = 0, count = list.Count; i < count; i++)
            {
                GooglePurchaseTemplate purchase = list[i];
                if (purchase.State == GooglePurchaseState.INITIATED)
                {
                    paymentButton.IsVisible = true;
                    break;
                }
            }
        }

        private void GetPaymentProduct<T>(T data)
        {
            // Asks the purchase manager to reissue the payment for this table index.
            Player.Instance.InAppPurchaseMgr.Reissue(Convert.ToInt32(data), OnGetPaymentProduct);
        }

        /// <summary>
        /// Shows rewards the same way OnPurchase does, then clears the list, reloads shop info
        /// through Refresh and rebuilds the payment list.
        /// </summary>
        private void OnGetPaymentProduct<T>(T data)
        {
            Res_InAppPurchase response = data as Res_InAppPurchase;
            if (response.items != null && response.items.Count > 0)
            {
                if (response.items.Count == 1)
                {
                    detailReward.Init(Util.LocalizedNameString(response.get_data.index.ToString()), response.items[0], OnCloseReward);
                }
                else
                {
                    SDataPremiumShop data2 = SystemDataMgr.Instance.PremiumMgr.Find(response.get_data.index);
                    reward.Set(data2, response.items);
                }
            }

            Util.AllRemoveChildControl(paymentList);
            Refresh();
            GetPaymentProducts();
        }
    }
}
