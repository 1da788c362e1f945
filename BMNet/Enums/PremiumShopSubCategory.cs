/*
 * Premium shop sub-categories numbered one through nine, with no member for zero.
 */
namespace BMNet
{
	public enum PremiumShopSubCategory
	{
		FREE = 1,
		SALE_BEGINNER = 2,
		SALE_FREE_TIMER = 3,
		SALE_LIMITED_TIME = 4,
		LIMIT_EVOLVE = 5,
		gacha = 6,
		campaign_quest = 7,
		campaign_auto = 8,
		campaign_activation = 9
	}
}
