namespace Ire
{
	/// <summary>
	/// 길드 레이드 진행 상태 (서버 raid_type 값)
	/// </summary>
	public enum GuildRaidType
	{
		NO_RAID = 0,
		CHALLENGE,
		COMPLETE,
		DEFEAT,
	}
}
