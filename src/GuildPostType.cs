namespace Ire
{
	/// <summary>
	/// 길드 우편 종류 (서버 post_type 값)
	/// </summary>
	public enum GuildPostType
	{
		RankReward = 1,
		DespairReward,
		BloodMemoryRankReward,
		GuildRankReward,
		GuildCalculateReward,
		GuildRaidReward,
	}
}
