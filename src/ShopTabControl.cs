/*
 * Builds one premium-shop tab for a single PremiumShopCategory. Select registers the tab with the
 * Shop found in Wake, runs the base selection and fills the panel. Items are sorted with "Event"
 * promotions first, and hidden ones are skipped. Each remaining item becomes a prefab row whose
 * named children get the name, purchase conditions, price, preview, ribbon, info button, mileage
 * and cooldown. Countdown labels run as coroutines on this component; when one reaches zero, it
 * stops every coroutine here and asks the Shop to refresh. Unselect stops them as well.
 */
namespace Ire
{
    using UnityEngine;
    using BMNet;
    using System;
    using System.Collections.Generic;

    public class ShopTabControl : TabControl
    {
        #region [private]
        /// <summary>
        /// Shared Shop instance, looked up in Wake and used for purchase state and button handlers.
        /// </summary>
        private Shop shop;
        #endregion

        #region [public]
        /// <summary>
        /// Chooses which premium items the tab lists and which row prefab is used.
        /// </summary>
        public PremiumShopCategory category;

        /// <summary>
        /// Scroll offset built up while rows are created, to bring the item in
        /// shop.InitialForCollect into view; it is assigned to the panel at the end of SetList.
        /// </summary>
        private Vector2 scroll = Vector2.zero;
        #endregion

        #region [public]
        public ShopTabControl()
        {
        }
        #endregion

        #region [protected]
        public override void Wake()
        {            
            // The lookup runs only when no Shop is cached, so Select depends on Wake having run
            // first.
            if(shop == null)
            {
                shop = UnityEngine.Object.FindObjectOfType<Shop>();
            }
            base.Wake();
        }
        #endregion

        #region [public]
        public override void Select()
        {
            // The Shop is told about this tab before the base selection and before any rows are
            // built.
            shop.SelectTab(this);
            base.Select();

            SetList();
        }

        public override void Unselect()
        {
            // Stops the sale and re-buy countdowns so they no longer update labels or trigger
            // refreshes after the tab is left.
            StopAllCoroutines();
            base.Unselect();
        }
        #endregion

        #region [private]
        private void SetList()
        {
            DateTime _now = DateTime.Now;
            GameObject _prefab = null;
            // RECOMMENDED items use their own row prefab; every other category shares the plain
            // one.
            switch (category)
            {
                case PremiumShopCategory.RECOMMENDED:
                    _prefab = ResourcesMgr.LoadResource("UI/Camp/PremiumItemRecommend") as GameObject;
                    break;

                default:
                    _prefab = ResourcesMgr.LoadResource("UI/Camp/PremiumItem") as GameObject;
                    break;
            }

            var _premiums = SystemDataMgr.Instance.PremiumMgr.GetPremiumsByCategory(category);

            // Event promotions sort ahead of all others, and each group is ordered by Order:
            // A(Event, 5), B(none, 1), C(Event, 2) sorts to C, A, B.
            _premiums.Sort(delegate(SDataPremiumShop x, SDataPremiumShop y)
            {
                if (x.Promotion.Equals("Event"))
                {
                    if (y.Promotion.Equals("Event"))
                    {
                        return x.Order.CompareTo(y.Order);
                    }
                    else return -1;
                }
                else if (y.Promotion.Equals("Event"))
                {
                    return 1;
                }
                return x.Order.CompareTo(y.Order);
            });

            for (int j = _premiums.Count, i = 0; i < j; i++)
            {
                SDataPremiumShop _premium = _premiums[i];
                // The purchase record may be null, which the Price and Limit branches check for.
                var _buy = shop.GetBought(_premium.Index);
                // Hidden items are skipped before a row is created, so they add nothing to the
                // scroll offset either.
                if(shop.IsBlinded(_buy, _premium))
                    continue;

                var _newpremium = panel.AddPrefab(_prefab);
                _newpremium.AllowSignalEvents = false;

                // While a collect target is set, each row placed before it adds its width plus
                // paddings to scroll.x. For example, width 200, scroll padding 10 and flow
                // paddings of 5 and 5 add 220 per row, so a target in the third row gives 440.
                // Reaching the target resets InitialForCollect to 0, which stops the accumulation.
                if( shop.InitialForCollect != 0)
                {
                    if(shop.InitialForCollect != _premium.Index)
                    {
                        scroll.x += panel.ScrollPadding.left + _newpremium.Width + panel.FlowPadding.left + panel.FlowPadding.right;
                    }
                    else
                    {
                        shop.InitialForCollect = 0;
                    }
                }

                for (int count = _newpremium.Controls.Count, index = 0; index < count; index++)
                {
                    var _control = _newpremium.Controls[index];
                    var _control_name = _control.name;

                    // Children are matched by name; any not listed keep their prefab defaults.
                    switch (_control_name)
                    {
                        case "Name":
                            dfLabel _name = _control as dfLabel;
                            _name.Text = Util.LocalizedNameString(_premium.Index.ToString());
                            break;
                        
                        case "ItemInfo":
                            dfLabel _itemInfo = _control as dfLabel;
                            string _limituse = String.Empty;
                            // A LimitBuyCount of 0 means no count limit. Otherwise the remainder
                            // is shown: a limit of 5 with 2 bought shows 3, and a used-up limit
                            // shows the LIMITEDPRODUCT text.
                            if (_premium.LimitBuyCount != 0)
                            {
                                int _limitcount = _premium.LimitBuyCount - shop.GetBoughtAmount(_buy, _premium.Index);
                                if (_limitcount > 0)
                                {
                                    string _limitformat = Util.LocalizedContentsString("LimitedCount");
                                    _limituse = String.Format(_limitformat, _limitcount);
                                }
                                else
                                {
                                    _limituse = Util.LocalizedNameString("LIMITEDPRODUCT");
                                }
                            }
                            // A value of -1 disables the level window; otherwise both experience
                            // bounds are converted to levels for the text.
                            if (_premium.StartBuyExp != -1)
                            {
                                // Each further condition goes on a new line only when some text is
                                // already present.
                                if (!string.IsNullOrEmpty(_limituse))
                                {
                                    _limituse = Util.AppendString(_limituse, '\n');
                                }
                                string _levellimitformat = Util.LocalizedContentsString("LimitedLevel");
                                _limituse = Util.AppendString(_limituse, String.Format(_levellimitformat, SystemDataMgr.Instance.PlayerMgr.FindByExp(_premium.StartBuyExp).Level, SystemDataMgr.Instance.PlayerMgr.FindByExp(_premium.EndBuyExp).Level));
                            }
                            // A required item that has not been bought yet adds a line naming its
                            // index.
                            if (_premium.MustBuyIndex != 0 && !shop.IsBought(_premium.MustBuyIndex))
                            {
                                if (!string.IsNullOrEmpty(_limituse))
                                {
                                    _limituse = Util.AppendString(_limituse, '\n');
                                }
                                string _buylimitformat = Util.LocalizedContentsString("MustBuy");
                                _limituse = Util.AppendString(_limituse, String.Format(_buylimitformat, _premium.MustBuyIndex));
                            }

                            // SaleEndDate is an OLE Automation date, as FromOADate shows. A
                            // countdown starts only when the value is above 73415 and still in the
                            // future; otherwise the label shows just the static conditions.
                            if ( _premium.SaleEndDate > 73415d && _premium.SaleEndDate > _now.ToOADate() )
                            {
                                DateTime _end_time = DateTime.FromOADate(_premium.SaleEndDate);
                                if (!string.IsNullOrEmpty(_limituse))
                                {
                                    _limituse = Util.AppendString(_limituse, '\n');
                                }
                                string _saleformat = Util.LocalizedContentsString("LimitedPeriod");
                                
                                // The coroutine appends the localized period format to the
                                // collected conditions and updates the label each second.
                                StartCoroutine(CheckEndTIme(_itemInfo, _end_time, Util.AppendString(_limituse, _saleformat)));
                            }
                            else
                            {
                                _itemInfo.Text = _limituse;
                            }
                            break;

                        case "Price":
                            dfLabel _price = _control as dfLabel;
                            if (_premium.BuyType == TradeType.CASH)
                            {
                                // Real-money items show the store's localized price instead of an
                                // in-game currency amount.
                                _price.Text = Player.Instance.InAppPurchaseMgr.GetLocalizedPrice(_premium.Index);
                            }
                            else if (shop.IsBuyable(_buy, _premium))
                            {
                                if (_premium.SubCategory == PremiumShopSubCategory.FREE)
                                {
                                    // A free item with no purchase record, or with an elapsed
                                    // re-buy date, is free now, and Player.FreeShop is cleared to
                                    // 0.
                                    if (_buy == null || _buy.re_buy_date.ToLocalTime() < _now)
                                    {
                                        Player.Instance.FreeShop = 0;
                                        _price.Text = Util.LocalizedNameString("FREE");
                                    }
                                    else
                                    {

                                        // Otherwise FreeShop holds the whole seconds until re-buy,
                                        // so 1 hour 30 minutes gives 5400, and the regular price
                                        // is shown with its currency icon.
                                        Player.Instance.FreeShop = (int)(_buy.re_buy_date.ToLocalTime() - _now).TotalSeconds;
                                        _price.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", _premium.BuyType)), Util.ConvertNumberForm(_premium.BuyPrice));
                                        CampMgr.Instance.SetFreeShop();
                                    }
                                }
                                else
                                {
                                    // The currency icon sprite is "Icon_" plus the buy type,
                                    // followed by the formatted price.
                                    _price.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", _premium.BuyType)), Util.ConvertNumberForm(_premium.BuyPrice));
                                }
                            }
                            else
                            {
                                _price.Text = Util.AppendString(Util.SpriteMarkup(Util.AppendString("Icon_", _premium.BuyType)), Util.ConvertNumberForm(_premium.BuyPrice));
                            }
                            break;

                        case "Icon":
                            dfSprite _icon = _control as dfSprite;
                            _icon.SpriteName = _premium.IconName;
                            // The preview button is enabled only when Preview has entries and its
                            // first entry is nonzero.
                            if (_premium.Preview.Length != 0 && _premium.Preview[0] != 0)
                            {
                                ButtonDataBinding _preview_data_binding = _control.GetComponent<ButtonDataBinding>();
                                _preview_data_binding.data = _premium.Preview;
                                _preview_data_binding.click_binding = shop.PreviewItem;
                                _icon.IsInteractive = true;
                            }
                            else
                            {
                                _icon.IsInteractive = false;
                            }
                            break;

                        case "Ribbon":
                            // Each listed discount type shows the ribbon sprite
                            // "Frame_Shop_<type>_01" and formats the type's localized text with
                            // Discount into the first child label; any other type hides the
                            // ribbon.
                            switch (_premium.DiscountType)
                            {
                                case "DISCOUNTPRODUCT":
                                    {
                                        _control.IsVisible = true;
                                        dfSprite _ribbon = _control as dfSprite;
                                        _ribbon.SpriteName = Util.AppendString("Frame_Shop_", _premium.DiscountType, "_01");
                                        dfLabel _ribbonText = _control.Controls[0] as dfLabel;
                                        _ribbonText.Text = string.Format(Util.LocalizedContentsString(_premium.DiscountType),
                                            _premium.Discount);
                                    }
                                    break;

                                case "BONUSPRODUCT":
                                    {
                                        _control.IsVisible = true;
                                        dfSprite _ribbon = _control as dfSprite;
                                        _ribbon.SpriteName = Util.AppendString("Frame_Shop_", _premium.DiscountType, "_01");
                                        dfLabel _ribbonText = _control.Controls[0] as dfLabel;
                                        _ribbonText.Text = string.Format(Util.LocalizedContentsString(_premium.DiscountType),
                                            _premium.Discount);
                                    }
                                    break;

                                case "BESTPRODUCT":
                                case "LIMITEDPRODUCT":
                                    {
                                        _control.IsVisible = true;
                                        dfSprite _ribbon = _control as dfSprite;
                                        _ribbon.SpriteName = Util.AppendString("Frame_Shop_", _premium.DiscountType, "_01");
                                        dfLabel _ribbonText = _control.Controls[0] as dfLabel;
                                        _ribbonText.Text = string.Format(Util.LocalizedContentsString(_premium.DiscountType),
                                            _premium.Discount);
                                    }
                                    break;

                                default:
                                    _control.IsVisible = false;
                                    break;
                            }
                            break;

                        // The info button passes the whole premium record to shop.ViewItemInfo.
                        case "Info":
                            _control.IsVisible = true;
                            ButtonDataBinding _info = _control.GetComponent<ButtonDataBinding>();
                            _info.click_binding = shop.ViewItemInfo;
                            _info.data = _premium;
                            break;
                        
                        case "Mileage":
                            // Mileage is shown only when it is positive.
                            if (_premium.Mileage > 0)
                            {
                                _control.IsVisible = true;
                                dfLabel _mileage = _control as dfLabel;
                                _mileage.Text = string.Format(Util.LocalizedContentsString("MILEAGE"),
                                    Util.ConvertNumberForm(_premium.Mileage));
                            }
                            else
                            {
                                _control.IsVisible = false;
                            }
                            break;

                        case "Limit":
                            // Without a purchase record, no cooldown is shown. A buyable free item
                            // with a future re-buy date counts down to the free claim, and an
                            // unbuyable item with a future re-buy date counts down to the next
                            // purchase; otherwise the label is hidden.
                            if (_buy != null)
                            {
                                if (shop.IsBuyable(_buy, _premium))
                                {
                                    if (_premium.SubCategory == PremiumShopSubCategory.FREE && _buy.re_buy_date.ToLocalTime() > _now)
                                    {
                                        dfLabel _label = _control as dfLabel;
                                        // CheckLimitTime receives the raw re_buy_date and converts
                                        // it to local time itself.
                                        StartCoroutine(CheckLimitTime(_label, _buy.re_buy_date, Util.LocalizedContentsString("RemainTimeForFree")));
                                    }
                                    else
                                    {
                                        _control.IsVisible = false;
                                    }
                                }
                                else
                                {
                                    if (_buy.re_buy_date.ToLocalTime() > _now)
                                    {
                                        dfLabel _label = _control as dfLabel;
                                        StartCoroutine(CheckLimitTime(_label, _buy.re_buy_date, Util.LocalizedContentsString("RemainTimeForBuy")));
                                    }
                                    else
                                    {
                                        _control.IsVisible = false;
                                    }
                                }
                            }
                            else
                            {
                                _control.IsVisible = false;
                            }
                            break;

                        case "Sprite":
                            _control.IsVisible = true;
                            break;
                    }
                }
            }

            _prefab = null;
            // Applies the offset built up in the loop above.
            panel.ScrollPosition = scroll;
        }

        #region [CheckLimitTime]
        /// <summary>
        /// 패키지 리밋 남은 시간 계산 기준치보다 높으면 초단위에 따라 패키지정보를 다시 그림
        /// </summary>
        /// <param name="label">라벨</param>
        /// <param name="time">확인할 시간</param>
        /// <param name="format">출력형식</param>
        private System.Collections.IEnumerator CheckLimitTime(dfLabel label, DateTime time, string format)
        {
            // Countdown for re-buy cooldowns. A time that has already passed writes the label once
            // and ends without a refresh.
            DateTime local_time = time.ToLocalTime();
            TimeSpan span = local_time - DateTime.Now;
            if (span.TotalSeconds <= 0)
            {
                label.Text = string.Format(format, Util.ConvertDetailCutTimeString(span));
            }
            else
            {
                // While time remains, the label is redrawn. When the minutes component exceeds 1,
                // it sleeps for the seconds component, so redraws fall on minute boundaries: 5:30
                // waits 30s, then 1s to reach 4:59, then 59s. Otherwise it redraws every second.
                while (span.TotalSeconds > 0)
                {
                    label.IsVisible = true;
                    label.Text = string.Format(format, Util.ConvertDetailCutTimeString(span));
                    if (span.Minutes > 1)
                    {
                        if (span.Seconds > 0)
                        {
                            yield return new WaitForSeconds(span.Seconds);
                        }
                        else
                        {
                            yield return new WaitForSeconds(1f);
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(1f);
                    }
                    span = local_time - DateTime.Now;
                }
                // Stops every coroutine on this tab, including other countdown labels, before the
                // Shop rebuilds the list.
                StopAllCoroutines();
                shop.Refresh();
            }
        }
        #endregion

        #region [CheckEndTIme]
        /// <summary>
        /// 판매종료 시간이 되면 목록을 다시 그림
        /// </summary>
        /// <param name="label">텍스트 라벨</param>
        /// <param name="end_time">판매 종료 시간</param>
        /// <param name="format">출력형식</param>
        private System.Collections.IEnumerator CheckEndTIme(dfLabel label, DateTime end_time, string format)
        {
            // Same loop with a fixed one-second update; end_time is compared with local now
            // without conversion.
            TimeSpan span = end_time - DateTime.Now;
            while (span.TotalSeconds > 0)
            {
                label.IsVisible = true;
                label.Text = string.Format(format, Util.ConvertDetailCutTimeString(span));
                yield return new WaitForSeconds(1f);
                span = end_time - DateTime.Now;
            }
            // When the sale ends, all coroutines on this tab stop and the Shop refreshes so the
            // list is redrawn.
            StopAllCoroutines();
            shop.Refresh();
        }
        #endregion
        #endregion
    }
}
