namespace Ire
{
	/// <summary>
	/// 구원(타락자 사냥) / 절망 리그 등급 (서버 league_type, 1부터)
	/// </summary>
	public enum SalvationLeagueType
	{
		None = 0,
		Bronze = 1,
		Silver,
		Gold,
		Platinum,
		Diamond,
	}
}
