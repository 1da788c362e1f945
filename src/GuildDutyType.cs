namespace Ire
{
	/// <summary>
	/// 길드 직책 (GuildGradeType 과 같은 grade 값)
	/// </summary>
	public enum GuildDutyType
	{
		MASTER = GuildGradeType.GuildMaster,
		SUBMASTER = GuildGradeType.GuildSubMaster,
		MEMBER = GuildGradeType.GuildMember,
	}
}
