/*
 * One guild member row with islogin and spwan_count.
 */
namespace BMNet
{
	public class GuildBossMemberListData
	{
		public long character_sn;
		public string character_name;
		public int character_level;
		public bool islogin;
		public int spwan_count;
	}
}
