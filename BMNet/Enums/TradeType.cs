/*
 * Payment kinds with aliases, where CASH and ITEM each have several names.
 */
namespace BMNet
{
	// How a thing is paid for.
	public enum TradeType
	{
		/// <summary>
		/// Because None is 0, an unset TradeType field such as Req_CreateDungeon.buy_type reads as
		/// None.
		/// </summary>
		None = 0,
		NONE = None,
		GEM = 1,
		Gem = GEM,
		GOLD = 2,
		Gold = GOLD,
		BONE = 3,
		Bone = BONE,
		MILEAGE = 4,
		CASH = 5,
		PAYMENT = CASH,
		Sapphire = CASH,
		ChargeJade = CASH,
		ITEM = 6,
		USE_ITEM = ITEM,
		Consume = ITEM,
		RELIC = 7,
		SHOP = 8,
		EventCoinBuy = 9,
		CreateDungeon = 10,
		DUNGEON_CHARGE = 11
	}
}
