/*
 * One guild member row with level, grade, contribution and last update time.
 */
using System;

namespace BMNet
{
	public class GuildMemberListData
	{
		public long character_sn;
		public string character_name;
		public int character_lev;
		public int grade;
		public int contribution;
		public DateTime last_update_time;
	}
}
