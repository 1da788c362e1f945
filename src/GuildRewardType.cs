namespace Ire
{
	/// <summary>
	/// 길드 우편 보상 종류 (서버 reward_type 값)
	/// </summary>
	public enum GuildRewardType
	{
		RewardFame = 1,
		RewardGuildCoin,
		RewardGem,
	}
}
