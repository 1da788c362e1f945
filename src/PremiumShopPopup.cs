/*
 * Fills a premium-shop product popup from an SDataPremiumShop record: a localized title, a
 * description extended with reward lines and mileage, an icon, and buy-button text. The buy button
 * shows the currency icon with the price. The exception is a gacha product that the scene's Shop
 * reports as buyable and that was never bought or whose re-buy time has passed; it shows a
 * localized FREE label instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ire
{
    public class PremiumShopPopup : Popup
    {
        public dfLabel title;
        public dfLabel contents;
        public dfSprite icon;
        public dfButton buy;

        // Contents를 자동으로 만든다.
        public override void SetData<T>(T data)
        {
            // data must be an SDataPremiumShop. The localization entry is looked up by its Index
            // as text.
            SDataPremiumShop premiumShop = data as SDataPremiumShop;

            SDataLocalize localData = SystemDataMgr.Instance.LocalizeMgr.Find(premiumShop.Index.ToString());
            title.Text = localData.Name;

            string result = localData.Contents;

            // Campaign quest, auto and activation products keep only the localized description;
            // other products get one line per reward.
            if (premiumShop.SubCategory != BMNet.PremiumShopSubCategory.campaign_quest &&
                premiumShop.SubCategory != BMNet.PremiumShopSubCategory.campaign_auto &&
                premiumShop.SubCategory != BMNet.PremiumShopSubCategory.campaign_activation)
            {
                switch (premiumShop.RewardType)
                {
                    // A single item reward adds one line: the item name in its grade colour, then
                    // the localized COUNT format filled with RewardAmount.
                    case BMNet.RewardType.item:
                        SDataItem itemData = SystemDataMgr.Instance.ItemMgr.Find(premiumShop.RewardIndex, false);
                        result = Util.AppendString(result, "\n",
                            string.Format(Util.ColorMarkup(Util.GetItemGradeColor(itemData.Grade)), Util.LocalizedNameString(itemData.Localize)),
                            string.Format(Util.LocalizedContentsString("COUNT"), premiumShop.RewardAmount));
                        break;
                    case BMNet.RewardType.package:
                        // Package contents are looked up by the product Index. Each entry adds a
                        // line, except entries with other reward types, which add nothing.
                        List<SDataPackage> packageData = SystemDataMgr.Instance.PackageMgr.Find(premiumShop.Index);

                        for (int i = 0, n = packageData.Count; i < n; i++)
                        {
                            SDataPackage value = packageData[i];
                            switch (value.RewardType)
                            {
                                // Currency rewards use the upper-cased enum name as the
                                // localization key, so money becomes MONEY.
                                case BMNet.RewardType.COIN:
                                case BMNet.RewardType.FAME:
                                case BMNet.RewardType.money:
                                    result = Util.AppendString(result, '\n',
                                        Util.LocalizedNameString(value.RewardType.ToString().ToUpper()),
                                        string.Format(Util.LocalizedContentsString("COUNT"), value.RewardAmount));
                                    break;

                                case BMNet.RewardType.item:
                                    itemData = SystemDataMgr.Instance.ItemMgr.Find(value.ItemIndex, false);
                                    result = Util.AppendString(result, "\n",
                                        string.Format(Util.ColorMarkup(Util.GetItemGradeColor(itemData.Grade)), Util.LocalizedNameString(itemData.Localize)),
                                        string.Format(Util.LocalizedContentsString("COUNT"), value.RewardAmount));
                                    break;
                            }
                        }
                        break;
                }
            }

            // 마일리지
            if (premiumShop.Mileage > 0)
            {
                // Mileage is separated from the rewards by a blank line and skipped when it is 0
                // or less.
                result = Util.AppendString(result, "\n\n",
                    string.Format(Util.LocalizedContentsString("MILEAGE"), premiumShop.Mileage));
            }

            contents.Text = result;
            icon.SpriteName = premiumShop.IconName;

            // A Shop component must exist in the scene; its purchase record for this product
            // decides the free case.
            Shop shop = FindObjectOfType<Shop>();
            var boughtData = shop.GetBought(premiumShop.Index);

            // Default text is the currency icon sprite markup for BuyType followed by the
            // formatted price. Every branch below keeps this text except the free gacha case.
            buy.Text = Util.AppendString(
                        Util.SpriteMarkup(Util.AppendString("Icon_", premiumShop.BuyType)),
                        Util.ConvertNumberForm(premiumShop.BuyPrice));

            // ChargeJade products always show the price, whatever Shop.IsBuyable says.
            if(premiumShop.BuyType == BMNet.TradeType.ChargeJade)
            {
                buy.Text = Util.AppendString(
                        Util.SpriteMarkup(Util.AppendString("Icon_", premiumShop.BuyType)),
                        Util.ConvertNumberForm(premiumShop.BuyPrice));
            }
            else if (shop.IsBuyable(boughtData, premiumShop))
            {
                if(premiumShop.SubCategory == BMNet.PremiumShopSubCategory.gacha)
                {
                    // Free when never bought, or when the re-buy time converted to local time is
                    // already past. Showing FREE also resets Player.Instance.FreeShop to 0.
                    if (boughtData == null || boughtData.re_buy_date.ToLocalTime() < DateTime.Now)
                    {
                        Player.Instance.FreeShop = 0;
                        buy.Text = Util.LocalizedNameString("FREE");
                    }
                    else 
                        buy.Text = Util.AppendString(
                        Util.SpriteMarkup(Util.AppendString("Icon_", premiumShop.BuyType)),
                        Util.ConvertNumberForm(premiumShop.BuyPrice));


                }
                else
                    buy.Text = Util.AppendString(
                        Util.SpriteMarkup(Util.AppendString("Icon_", premiumShop.BuyType)),
                        Util.ConvertNumberForm(premiumShop.BuyPrice));
            }
            else
            {
                buy.Text = Util.AppendString(
                        Util.SpriteMarkup(Util.AppendString("Icon_", premiumShop.BuyType)),
                        Util.ConvertNumberForm(premiumShop.BuyPrice));
            }
        }
    }
}
