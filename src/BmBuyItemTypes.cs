namespace Ire
{
	/// <summary>
	/// 아이템 구매 방식: SDataItem.BuyType (TradeType) 값의 다른 이름
	/// </summary>
	public static class BmBuyItemTypes
	{
		public const BMNet.TradeType None = BMNet.TradeType.None;
	}
}
