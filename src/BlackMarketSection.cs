/*
 * Fetches a shop list from the server, shows it, rebuilds it when a countdown runs out or the
 * player pays to refresh it, and runs purchases. ViewSection asks for the list. OnGetList stores
 * the rows and the seconds left, then starts the CheckTime countdown and LoadShopData, which loads
 * the shop table into PremiumMgr before calling base.ViewSection. Init then builds one row per
 * server entry by pairing it with its table entry. Buying goes from TradeItem through a confirm
 * popup to ConfirmTradeItem or ConfirmPurchase, and the replies call Clear and ViewSection to load
 * everything again; items, cur_trade and remain_sec carry state across these callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ire
{
    /// <summary>
    /// Overrides ViewSection, Init, Clear and GetBackground of Section; each list row is built from
    /// a prefab and its child controls are filled by matching their names.
    /// </summary>
    public class BlackMarketSection : Section
    {
        /// <summary>
        /// Scroll panel that receives one prefab instance per row in SetList; Clear and OnSetList
        /// empty it with Util.AllRemoveChildControl before it is filled again.
        /// </summary>
        public dfScrollPanel        list;                   //거래 리스트
        /// <summary>
        /// Rewritten once per second by CheckTime with the remaining time; it is no longer updated
        /// once the countdown stops.
        /// </summary>
        public dfLabel              timer;                  //새로고침 타이머
        /// <summary>
        /// Set only in Init, so it shows the owned counts from the last time the section went
        /// through Init, not after a timer or paid refresh.
        /// </summary>
        public dfLabel              coin;                   //보유 재화
        /// <summary>
        /// Shown after a successful trade or in-app purchase, but only when the reply carries at
        /// least one reward item.
        /// </summary>
        public RewardConfirm        reward_confirm;

        /// <summary>
        /// Rows from the last list reply; SetList looks up each row's Index in PremiumMgr, so every
        /// row must have an entry in the loaded shop table.
        /// </summary>
        List<BMNet.BlackMarketDataRow>      items = null;           //서버에서 받아온 상태
        /// <summary>
        /// Set by TradeItem and read later by ConfirmTradeItem and ConfirmPurchase when a popup
        /// answers, so it must still hold the chosen trade at that point; OnTradeItem sets it back
        /// to null.
        /// </summary>
        SDataPremiumShop                    cur_trade = null;       //구매하기 위한 현재 아이템 shop_item_key

        /// <summary>
        /// Taken from remaind_sec in each list reply and counted down by CheckTime; when it reaches
        /// zero the list is fetched again.
        /// </summary>
        int remain_sec;                                             //새로고침까지 남은 시간

        public override void ViewSection()
        {
            // Closing is turned off here and back on in Init, so the section cannot be closed
            // while the list and shop table are still loading.
            CampMgr.Instance.EnableClose(false);
            // The reply goes to OnGetList; rows appear only after that and LoadShopData have both
            // finished.
            WebController.Instance.GetBlackMarketList(false, OnGetList);
        }

        void OnGetList<T>(T data)
        {
            // Expects a Res_BlackMarketList; remaind_sec is cast to whole seconds.
            BMNet.Res_BlackMarketList res = data as BMNet.Res_BlackMarketList;
            remain_sec = (int)res.remaind_sec;
            items = res.data;

            // Both coroutines run on this component, so StopAllCoroutines in Clear ends the
            // countdown and any load still in progress.
            StartCoroutine(CheckTime());
            StartCoroutine(LoadShopData());
        }

        IEnumerator LoadShopData()
        {
            // The shop table comes from an asset bundle, not from the list reply; the server rows
            // only carry an Index into it.
            string data_key = "premiumshop.telrenix";
            yield return ResourcesMgr.LoadAssetBundle(data_key);
            SystemData_PremiumShop payment_data = ResourcesMgr.GetAssetBundle(data_key, "SystemData_PremiumShop") as SystemData_PremiumShop;
            // PremiumMgr is filled from the asset before the bundle is unloaded, and Clear empties
            // it again, so every ViewSection loads it anew.
            SystemDataMgr.Instance.PremiumMgr.Initialize(payment_data.data);
            ResourcesMgr.UnloadAssetBundle(data_key);

            // Called only once the table is ready, because Init and SetList read both items and
            // PremiumMgr.
            base.ViewSection();
        }

        protected override void Init()
        {
            // The currency label below shows the owned counts of items 96200 and 96210, each after
            // its icon sprite, with two spaces between them.
            CampMgr.Instance.EnableClose(true);
            SetList();

            //보유 재화
            coin.Text = Util.AppendString(Util.SpriteMarkup("Icon_RiftCoin_01"), ' ', Player.Instance.InvenMgr.GetOwnItemCount(96200), "  ", Util.SpriteMarkup("Icon_Arena_Coin_01"), ' ', Player.Instance.InvenMgr.GetOwnItemCount(96210));

            base.Init();
        }

        void SetList()
        {
            //리소스 로딩
            GameObject item = ResourcesMgr.LoadResource("UI/Camp/BlackMarketList") as GameObject;
            // One row per server entry, in server order; an empty list adds no rows.
            int size = items.Count;
            for (int index = 0; index < size; ++index)
            {
                var info = items[index];        //서버에서 받아온 데이터
                // The server row only supplies Index; reward, price and pay type all come from
                // this table entry.
                SDataPremiumShop data = SystemDataMgr.Instance.PremiumMgr.Find(info.Index);            //기획서 설정값

                //리스트 추가
                dfControl control = list.AddPrefab(item);
                // Click handling is wired separately on the Button and Icon children through
                // ButtonDataBinding.
                control.AllowSignalEvents = false;

                // Children are matched by name, so a control whose name matches no case keeps
                // whatever the prefab gives it.
                int child_size = control.Controls.Count;
                for (int child_index = 0; child_index < child_size; ++child_index)
                {
                    dfControl child = control.Controls[child_index];

                    //보상
                    switch (child.name)
                    {
                        case "RewardName":
                            {
                                dfLabel reward_name = child as dfLabel;

                                // Item rewards show the item's localized name in its grade color;
                                // any other reward shows the amount, a space, then the name looked
                                // up with the upper-cased RewardType name, in white.
                                if (data.RewardType == BMNet.RewardType.ITEM)           //아이템일 경우
                                {
                                    SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(data.RewardIndex);
                                    reward_name.Text = Util.LocalizedNameString(item_data.Localize);
                                    reward_name.Color = Util.GetItemGradeColor(item_data.Grade);
                                }
                                else                                                    //재화일 경우
                                {
                                    reward_name.Text = Util.AppendString(data.RewardAmount, ' ', Util.LocalizedNameString(data.RewardType.ToString().ToUpper()));
                                    reward_name.Color = Color.white;
                                }
                            }
                            break;

                        case "Reward":
                            {
                                // Non-item rewards use a sprite named Icon_ plus the RewardType
                                // name, drawn through the currency overload of SetItemData.
                                if (data.RewardType == BMNet.RewardType.ITEM)
                                {
                                    SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(data.RewardIndex);
                                    // The item overload is passed is_buy true here, so any count
                                    // it shows is white.
                                    SetItemData(child, item_data, data.RewardAmount, true);
                                }
                                else
                                {
                                    SetItemData(child, Util.AppendString("Icon_", data.RewardType.ToString()), data.RewardAmount);       //아이콘으로 설정
                                }
                            }
                            break;

                        case "Button":
                            {
                                // Enabled on every build before the price check below may turn it
                                // off again.
                                child.IsEnabled = true;

                                ButtonDataBinding button = child.GetComponent<ButtonDataBinding>();
                                // The table entry is stored on the button and handed to TradeItem
                                // when it is clicked.
                                button.data = data;
                                button.click_binding = TradeItem;

                                // ITEM payments show the paying item's icon and compare against
                                // its owned count; other pay types use a sprite named Icon_ plus
                                // the TradeType name and compare against a Player balance.
                                if (data.BuyType == BMNet.TradeType.ITEM)   //아이템 일 경우, 해당 아이템 갯수 체크
                                {
                                    SDataItem item_data = SystemDataMgr.Instance.ItemMgr.Find(data.BuyIndex); //교환재료
                                    // The price label must be the button's first child.
                                    dfLabel buy_price = child.Controls[0] as dfLabel;
                                    buy_price.Text = Util.AppendString(Util.SpriteMarkup(item_data.IconName), ' ', Util.ConvertNumberForm(data.BuyPrice));

                                    //구매할 수 없을 경우
                                    if (Player.Instance.InvenMgr.GetOwnItemCount(data.BuyIndex) >= data.BuyPrice)
                                    {
                                        //이 거래가 구매 가능할 경우
                                        child.IsEnabled = true;
                                        // Affordable when the owned amount is at least the price;
                                        // for example, 30 owned against a price of 30 enables the
                                        // button.
                                        buy_price.Color = new Color32(255, 194, 29, 255);
                                    }
                                    else
                                    {
                                        //이 거래가 구매 가능하지 않을 경우
                                        child.IsEnabled = false;
                                        // DisabledColor is set as well, so the price stays red
                                        // while the button is disabled; for example, 25 owned
                                        // against a price of 30 lands here.
                                        buy_price.Color = Color.red;
                                        buy_price.DisabledColor = Color.red;
                                    }
                                }
                                else                        //재화 일 경우, 해당 재화 갯수 체크
                                {
                                    dfLabel buy_price = child.Controls[0] as dfLabel;
                                    buy_price.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", data.BuyType)), ' ', Util.ConvertNumberForm(data.BuyPrice));

                                    //구매할 수 없을 경우
                                    switch(data.BuyType)
                                    {
                                        // Each currency case compares its own Player balance:
                                        // RELIC uses Bone, GEM uses Gem, GOLD uses Gold. A
                                        // TradeType not listed, such as CASH, keeps the button
                                        // enabled and the price label's default color.
                                        case BMNet.TradeType.RELIC:
                                            if (Player.Instance.Bone >= data.BuyPrice)
                                            {
                                                //이 거래가 구매 가능할 경우
                                                child.IsEnabled = true;
                                                buy_price.Color = new Color32(255, 194, 29, 255);
                                            }
                                            else
                                            {
                                                //이 거래가 구매 가능하지 않을 경우
                                                child.IsEnabled = false;
                                                buy_price.Color = Color.red;
                                                buy_price.DisabledColor = Color.red;
                                            }
                                            break;

                                        case BMNet.TradeType.GEM:
                                            if (Player.Instance.Gem >= data.BuyPrice)
                                            {
                                                //이 거래가 구매 가능할 경우
                                                child.IsEnabled = true;
                                                buy_price.Color = new Color32(255, 194, 29, 255);
                                            }
                                            else
                                            {
                                                //이 거래가 구매 가능하지 않을 경우
                                                child.IsEnabled = false;
                                                buy_price.Color = Color.red;
                                                buy_price.DisabledColor = Color.red;
                                            }
                                            break;

                                        case BMNet.TradeType.GOLD:
                                            if (Player.Instance.Gold >= data.BuyPrice)
                                            {
                                                //이 거래가 구매 가능할 경우
                                                child.IsEnabled = true;
                                                buy_price.Color = new Color32(255, 194, 29, 255);
                                            }
                                            else
                                            {
                                                //이 거래가 구매 가능하지 않을 경우
                                                child.IsEnabled = false;
                                                buy_price.Color = Color.red;
                                                buy_price.DisabledColor = Color.red;
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        //아이템 인벤 셋팅
        void SetItemData(dfControl control, SDataItem data, float amount, bool is_buy)
        {
            // Fills the icon, frame, grade, step and count children of a reward slot from the
            // item's table data.
            Color32 grade_color = Util.GetItemGradeColor(data.Grade);

            int size = control.Controls.Count;
            for (int index = 0; index < size; ++index)
            {
                dfControl obj = control.Controls[index];

                switch (obj.name)
                {
                    // The icon becomes clickable and opens ViewInfo with this item's data.
                    case "Icon":
                        dfSprite item_icon = obj as dfSprite;
                        item_icon.SpriteName = data.IconName;
                        item_icon.IsInteractive = true;
                        ButtonDataBinding binding = obj.GetComponent<ButtonDataBinding>();
                        binding.data = data;
                        binding.click_binding = ViewInfo;
                        break;

                    case "Background":
                        {
                            dfSprite item_background = obj as dfSprite;
                            item_background.IsVisible = true;
                            // The frame sprite is picked by rarity; the currency overload hides
                            // this child instead.
                            item_background.SpriteName = Util.GetItemRarityFrame(data.Rarity);
                        }
                        break;

                    case "GradeFrame":
                        obj.IsVisible = true;
                        break;

                    case "Grade":
                        obj.IsVisible = true;
                        dfLabel item_grade = obj as dfLabel;
                        item_grade.Text = Util.GetItemGradeString(data.Grade, 0);
                        item_grade.Color = grade_color;
                        break;

                    case "Step":
                        {
                            // Step text is shown only for WEAPON and ARMOR; other categories hide
                            // it.
                            if (data.Category == BMNet.ItemCategory.WEAPON || data.Category == BMNet.ItemCategory.ARMOR)
                            {
                                obj.IsVisible = true;
                                dfLabel item_step = obj as dfLabel;
                                item_step.Text = Util.GetItemGradeStep(data.Step);
                            }
                            else
                            {
                                obj.IsVisible = false;
                            }

                        }
                        break;

                    case "Count":
                        {
                            // No count for WEAPON, ARMOR and ITEM categories; others show x and
                            // the amount, so an amount of 5 gives x5.
                            if(data.Category == BMNet.ItemCategory.WEAPON || data.Category == BMNet.ItemCategory.ARMOR || data.Category == BMNet.ItemCategory.ITEM)
                            {
                                obj.IsVisible = false;
                            }
                            else
                            {
                                obj.IsVisible = true;

                                dfLabel count = obj as dfLabel;
                                count.Text = Util.AppendString('x', amount);

                                // White when is_buy is true, red otherwise.
                                if (is_buy)
                                    count.Color = Color.white;
                                else
                                    count.Color = Color.red;
                            }
                        }
                        break;
                }
            }
        }

        //재화 셋팅
        void SetItemData(dfControl control, string icon, float amount)
        {
            // Only sets the icon, with clicks turned off, and hides Background, GradeFrame, Grade
            // and Count; a Step child is not touched and keeps the prefab's state.
            int size = control.Controls.Count;
            for (int index = 0; index < size; ++index)
            {
                dfControl obj = control.Controls[index];

                switch (obj.name)
                {
                    case "Icon":
                        dfSprite item_icon = obj as dfSprite;
                        item_icon.SpriteName = icon;
                        item_icon.IsInteractive = false;
                        break;

                    case "Background":
                        obj.IsVisible = false;
                        break;

                    case "GradeFrame":
                        obj.IsVisible = false;
                        break;

                    case "Grade":
                        obj.IsVisible = false;
                        break;

                    case "Count":
                        obj.IsVisible = false;
                        break;
                }
            }
        }

        protected override void Clear()
        {
            // PremiumMgr is emptied here, so any caller of Clear must call ViewSection again to
            // reload the table before rows can be built.
            SystemDataMgr.Instance.PremiumMgr.Clear();
            // Stops CheckTime and any LoadShopData still running.
            StopAllCoroutines();
            Util.AllRemoveChildControl(list);
            CampMgr.Instance.CloseItemInformation();
        }


        //남은 시간 체크
        IEnumerator CheckTime()
        {
            // A zero or negative time starts no countdown and no automatic refetch.
            if (remain_sec <= 0)
                yield break;

            while (remain_sec > 0)
            {
                // Example: remain_sec 3 shows the time for 3, then 2, then 1 second, about a
                // second apart; at 0 the loop ends and the list is requested again.
                timer.Text = string.Format(Util.LocalizedContentsString("BLACKMARKETTIMER"), Util.ConvertDetailCutTimeString(remain_sec));
                yield return new WaitForSeconds(1.0f);
                --remain_sec;
            }

            //새로고침
            WebController.Instance.GetBlackMarketList(false, OnSetList);
        }

        void OnSetList<T>(T data)
        {
            // Handles the same reply as OnGetList, but keeps the shop table because Clear is not
            // called; only the rows are removed and rebuilt, and the currency label set in Init is
            // left as it is.
            BMNet.Res_BlackMarketList res = data as BMNet.Res_BlackMarketList;

            remain_sec = (int)res.remaind_sec;
            items = res.data;

            // Restarts the countdown with the new time.
            StartCoroutine(CheckTime());

            Util.AllRemoveChildControl(list);
            SetList();
        }

        //리스트 갱신
        public void RefreshList()
        {
            // This 50 gem check matches the price shown in the popup's third line; with fewer than
            // 50 gems only a toast appears and no popup opens.
            if(Player.Instance.Gem < 50)
            {
                CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                return;
            }

            // Popup text is the title, the body, and the title again followed by a line break, a
            // gem icon and 50.
            SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find("REFRESHBLACKMARKET");
            string[] str = new string[3]
            { 
                data.Name,
                data.Contents,
                Util.AppendString(data.Name, '\n', Util.SpriteMarkup("Icon_Gem"), 50)
            };

            // The answer goes to OnConfirmRefreshList.
            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnConfirmRefreshList);
            popup.SetData(str);
        }

        void OnConfirmRefreshList(bool is_ok)
        {
            if(is_ok)
            {
                // Stopping the countdown first keeps the old one from sending its own list
                // request; OnSetList starts a new countdown.
                StopAllCoroutines();
                WebController.Instance.RefreshBlackMarket(OnRefreshList);
            }
        }

        /// <summary>
        /// The refresh reply itself is ignored; the list is fetched again and handled by OnSetList.
        /// </summary>
        void OnRefreshList<T>(T data)
        {
            //다시 가지고 오기
            WebController.Instance.GetBlackMarketList(false, OnSetList);
        }

        void TradeItem<T>(T data)
        {
            // Bound from the row button; anything other than an SDataPremiumShop leaves cur_trade
            // null and nothing happens.
            cur_trade = data as SDataPremiumShop;

            if(cur_trade != null)
            {
                // Each pay type checks the balance on the client before asking for confirmation; a
                // short balance shows a toast naming the shortage, and no request is sent.
                if(cur_trade.BuyType == BMNet.TradeType.ITEM)
                {
                    SDataItem buy_item = SystemDataMgr.Instance.ItemMgr.Find(cur_trade.BuyIndex);
                    // Paying items of category WEAPON, ARMOR or ITEM end the trade with no popup
                    // or toast.
                    if(buy_item.Category == BMNet.ItemCategory.WEAPON || buy_item.Category == BMNet.ItemCategory.ARMOR || buy_item.Category == BMNet.ItemCategory.ITEM)
                    {
                        //장비, 장신구, 아이템 일경우 패스 (부정 처리)
                        return;
                    }

                    if(Player.Instance.InvenMgr.GetOwnItemCount(cur_trade.BuyIndex) >= cur_trade.BuyPrice)
                    {
                        //재료 아이템 충분
                        //컨펌 팝업
                        SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find("BLACKMARKETCONFIRM");
                        // Confirm text is the BLACKMARKETCONFIRM title and its body, formatted
                        // with the reward's item name, or with the amount and currency name, built
                        // the same way as the row's RewardName.
                        string[] strs = new string[2]
                        { 
                            local.Name,
                            string.Format(local.Contents, cur_trade.RewardType == BMNet.RewardType.ITEM ? Util.LocalizedNameString(SystemDataMgr.Instance.ItemMgr.Find(cur_trade.RewardIndex).Localize) : Util.AppendString(cur_trade.RewardAmount, ' ', Util.LocalizedNameString(cur_trade.RewardType.ToString().ToUpper())))
                        };

                        Popup popup = PopupMgr.AddPopup(PopupType.TWO, ConfirmTradeItem);
                        popup.SetData(strs);
                    }
                    else
                    {
                        //재료 아이템 부족
                        //못사요 팝업
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEMATERIAL"));
                    }
                }
                else if(cur_trade.BuyType == BMNet.TradeType.RELIC)
                {
                    // RELIC is paid from Player.Bone, matching the check in SetList.
                    if (Player.Instance.Bone >= cur_trade.BuyPrice)
                    {
                        //봉인석 충분
                        //컨펌 팝업
                        SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find("BLACKMARKETCONFIRM");
                        string[] strs = new string[2]
                        { 
                            local.Name,
                            string.Format(local.Contents, cur_trade.RewardType == BMNet.RewardType.ITEM ? Util.LocalizedNameString(SystemDataMgr.Instance.ItemMgr.Find(cur_trade.RewardIndex).Localize) : Util.AppendString(cur_trade.RewardAmount, ' ', Util.LocalizedNameString(cur_trade.RewardType.ToString().ToUpper())))
                        };

                        Popup popup = PopupMgr.AddPopup(PopupType.TWO, ConfirmTradeItem);
                        popup.SetData(strs);
                    }
                    else
                    {
                        //봉인석 부족
                        //못사요 팝업
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
                    }
                }
                else if(cur_trade.BuyType == BMNet.TradeType.GOLD)
                {
                    if (Player.Instance.Gold >= cur_trade.BuyPrice)
                    {
                        //골드 충분
                        //컨펌 팝업
                        SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find("BLACKMARKETCONFIRM");
                        string[] strs = new string[2]
                        { 
                            local.Name,
                            string.Format(local.Contents, cur_trade.RewardType == BMNet.RewardType.ITEM ? Util.LocalizedNameString(SystemDataMgr.Instance.ItemMgr.Find(cur_trade.RewardIndex).Localize) : Util.AppendString(cur_trade.RewardAmount, ' ', Util.LocalizedNameString(cur_trade.RewardType.ToString().ToUpper())))
                        };

                        Popup popup = PopupMgr.AddPopup(PopupType.TWO, ConfirmTradeItem);
                        popup.SetData(strs);
                    }
                    else
                    {
                        //골드 부족
                        //못사요 팝업
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGOLD"));
                    }
                }
                else if(cur_trade.BuyType == BMNet.TradeType.GEM)
                {
                    // GEM uses the BUYITEM texts and adds a third line with the gem price, unlike
                    // the other pay types.
                    if(Player.Instance.Gem >= cur_trade.BuyPrice)
                    {
                        //보석 충분
                        //컨펌 팝업 (가격 포함)
                        string[] strs = new string[]
                        { 
                            Util.LocalizedNameString("BUYITEM"),
                            string.Format(Util.LocalizedContentsString("BUYITEM"), cur_trade.RewardType == BMNet.RewardType.ITEM ? Util.LocalizedNameString(SystemDataMgr.Instance.ItemMgr.Find(cur_trade.RewardIndex).Localize) : Util.AppendString(cur_trade.RewardAmount, ' ', Util.LocalizedNameString(cur_trade.RewardType.ToString().ToUpper()))),
                            Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", cur_trade.BuyType)), Util.ConvertNumberForm(cur_trade.BuyPrice))
                        };

                        Popup popup = PopupMgr.AddPopup(PopupType.TWO,ConfirmTradeItem);
                        popup.SetData(strs);
                    }
                    else
                    {
                        //보석 부족
                        //못사요 팝업
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEGEM"));
                    }
                }
                else if(cur_trade.BuyType == BMNet.TradeType.CASH)
                {
                    //구글
                    if(!GameCore.IsSNSConnected())
                    {
                        //게스트 경고 팝업
                        Popup popup = PopupMgr.AddPopup(PopupType.TWO, ConfirmPurchase);
                        // Players without a connected SNS account see a warning first and buy only
                        // after confirming through ConfirmPurchase.
                        SDataLocalize local = SystemDataMgr.Instance.LocalizeMgr.Find("GOOGLEGUESTPAYINGWARNING");
                        popup.SetData(new string[] { local.Name, local.Contents });
                    }
                    else
                    {
                        // Connected players buy at once, by the entry's Index, with the answer
                        // going to OnPurchase.
                        Player.Instance.InAppPurchaseMgr.Purchase(cur_trade.Index, OnPurchase);
                    }
                }
            }
        }

        void OnPurchase(BMNet.Res_InAppPurchase res)
        {
            // Rewards are shown only when the reply lists at least one item; the section is
            // reloaded either way.
            if (res.items != null && res.items.Count > 0)
            {
                reward_confirm.Init(res.items, null);
            }

            // Clear followed by ViewSection reloads the list and the shop table, so the rows and
            // their price checks are rebuilt after buying.
            Clear();
            ViewSection();
        }

        void OnTradeItem<T>(T data)
        {
            // Player data is refreshed first, then the section reloads.
            CampMgr.Instance.SetPlayerData();

            Clear();
            ViewSection();

            //구매에 성공했을 경우 받은 아이템 보여주기
            BMNet.Res_PremiumShopBuyItem res = data as BMNet.Res_PremiumShopBuyItem;
            // The reward popup opens only if the reply carries reward_items.
            if (res.reward_items != null && res.reward_items.Count > 0)
            {
                reward_confirm.Init(res.reward_items , null);
            }

            // Cleared last, after the reply has been handled.
            cur_trade = null;
        }


        void ConfirmTradeItem(bool is_ok)
        {
            if (is_ok)
            {
                // Sends the chosen entry's Index, which relies on cur_trade still being set from
                // TradeItem; declining does nothing and leaves cur_trade as it is.
                WebController.Instance.BuyPremiumItem(cur_trade.Index, OnTradeItem);
            }
        }

        void ConfirmPurchase(bool is_ok)
        {
            if(is_ok)
            {
                // Reached only from the guest warning popup opened in TradeItem.
                Player.Instance.InAppPurchaseMgr.Purchase(cur_trade.Index, OnPurchase);
            }
        }

        public override string GetBackground()
        {
            // Resource path of this section's background.
            return "UI/Section/Background_BlackMarket";
        }


        //정보보기
        public void ViewInfo<T>(T data)
        {
            // Bound to reward icons by SetItemData; passes the item's table data to the item
            // information view, which Clear closes.
            CampMgr.Instance.ItemInformation(data);
        }
    }
}
