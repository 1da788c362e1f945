namespace Ire
{
	/// <summary>
	/// 대전 모드의 팀 이름 (TeamType 값)
	/// </summary>
	public static class MatchTeam
	{
		public const TeamType Team1 = TeamType.Blue;
	}
}
