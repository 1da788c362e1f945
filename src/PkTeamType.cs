namespace Ire
{
	/// <summary>
	/// 동료 팀 이름 (TeamType 값)
	/// </summary>
	public static class PkTeamType
	{
		// 친구(내 편)로 온 동료
		public const TeamType EN_TEAM_BEST_FRIEND = TeamType.Blue;
	}
}
