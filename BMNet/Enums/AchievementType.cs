/*
 * Achievement kinds; ONETIME equals DAILY and Event equals EVENT.
 */
namespace BMNet
{
	public enum AchievementType
	{
		AT_SERIES = 0,
		DAILY = 1,
		ONETIME = DAILY,
		SUB = 2,
		EVENT = 3,
		Event = EVENT
	}
}
