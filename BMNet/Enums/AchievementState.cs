/*
 * Two achievement states, each reachable by two names that share one value.
 */
namespace BMNet
{
	public enum AchievementState
	{
		// 0: still in progress
		AS_NOT_GET_REWARD = 1,
		DONE = AS_NOT_GET_REWARD,
		AS_REWARD_GOT = 2,
		COMPLETED = AS_REWARD_GOT
	}
}
