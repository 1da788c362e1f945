/*
 * One guild as a list shows it, with current and maximum member counts.
 */
namespace BMNet
{
	public class GuildListData
	{
		public int guild_sn;
		public string name;
		public string master_name;
		public string info;
		public int emblem;
		public int now_member;
		public int max_member;
	}
}
