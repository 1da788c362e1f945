namespace Ire
{
	/// <summary>
	/// 길드 레이드 난이도 (1부터)
	/// </summary>
	public enum GuildRaidLevel
	{
		NORMAL = 1,
	}
}
