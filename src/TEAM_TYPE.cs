namespace Ire
{
	/// <summary>
	/// AI 쪽에서 쓰는 팀 타입 이름. 기본값은 플레이어 편(TeamType.Blue).
	/// </summary>
	public struct TEAM_TYPE
	{
		TeamType value;

		public static implicit operator TeamType(TEAM_TYPE team)
		{
			return team.value;
		}
	}
}
