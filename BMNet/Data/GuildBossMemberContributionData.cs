/*
 * One member's row in a guild boss contribution list, with attack and help points.
 */
namespace BMNet
{
	public class GuildBossMemberContributionData
	{
		public long character_sn;
		public string character_name;
		public int character_level;
		public int grade;
		public int attack_point;
		public int help_point;
	}
}
