/*
 * Reward kinds whose many aliases for ITEM and money let Enum.Parse accept each spelling while
 * storing one value.
 */
namespace BMNet
{
	public enum RewardType
	{
		ITEM = 1,
		Item = ITEM,
		item = ITEM,
		items = ITEM,
		RT_ITEM = ITEM,
		money = 2,
		Gold = money,
		COIN = 3,
		FAME = 4,
		EXP = 5,
		TITLE = 6,
		package = 7,
		RT_RUNE = 8,
		EQUIPMENT = 9,
		MINING = 10,
		CATACOMB = 11,
		REFINERY = 12,
		PORTAL_RUIN = 13
	}
}
