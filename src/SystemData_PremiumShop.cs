/*
 * Serializable array of premium shop entries. Each entry is a flat set of public fields holding
 * enum, number, string and flag values, with no behaviour of its own.
 */
using UnityEngine;
using BMNet;
using System;

namespace Ire
{
  [Serializable]
  public class SystemData_PremiumShop : SystemData_Base
  {
    [SerializeField]
    public SDataPremiumShop[] data;
  }

  [Serializable]
  public class SDataPremiumShop
  {
    [SerializeField]
    public int Index;
    [SerializeField]
    public TradeType BuyType;
    [SerializeField]
    public int BuyIndex;
    [SerializeField]
    public float BuyPrice;
    [SerializeField]
    public PremiumShopCategory Category;
    [SerializeField]
    public PremiumShopSubCategory SubCategory;
    [SerializeField]
    public int LimitBuyCount;
    [SerializeField]
    public RewardType RewardType;
    [SerializeField]
    public int RewardIndex;
    [SerializeField]
    public int RewardAmount;
    [SerializeField]
    public int DailyRewardAmount;
    [SerializeField]
    public SkillType BuffType;
    [SerializeField]
    public int BoxDropIndex;
    [SerializeField]
    public string IconName;
    [SerializeField]
    public string Promotion;
    /// <summary>
    /// This is the only array field in an entry, so an entry can carry any number of Preview
    /// values, or none.
    /// </summary>
    [SerializeField]
    public int[] Preview;
    [SerializeField]
    public string DiscountType;
    [SerializeField]
    public int Discount;
    /// <summary>
    /// SaleStartDate and SaleEndDate are stored as double values, not as DateTime like the Date
    /// field of the policy records.
    /// </summary>
    [SerializeField]
    public double SaleStartDate;
    [SerializeField]
    public double SaleEndDate;
    [SerializeField]
    public int FreeTimer;
    [SerializeField]
    public int MustBuyIndex;
    [SerializeField]
    public int StartBuyExp;
    [SerializeField]
    public int EndBuyExp;
    [SerializeField]
    public int Mileage;
    /// <summary>
    /// Sell is the only boolean field in the entry.
    /// </summary>
    [SerializeField]
    public bool Sell;
    [SerializeField]
    public int Order;
  }
}
