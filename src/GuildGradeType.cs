namespace Ire
{
	/// <summary>
	/// 길드 직급 (서버 grade 값)
	/// </summary>
	public enum GuildGradeType
	{
		GuildMaster = 0,
		GuildSubMaster = 1,
		GuildMember = 2,
	}
}
