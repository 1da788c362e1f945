namespace Ire
{
	/// <summary>
	/// 팀 타입 (값은 팀 점수 배열의 인덱스)
	/// </summary>
	public enum TeamType
	{
		None = -1,

		Blue = 0,		// 플레이어 편
		Red = 1,		// 적 편

		// 같은 값의 다른 이름들
		Team1 = Blue,
		Player = Blue,
		Friendly = Blue,
		MYTEAM = Blue,
	}
}
