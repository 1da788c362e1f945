/*
 * One character row of a guild join list, with its registration date.
 */
using System;

namespace BMNet
{
	public class GuildJoinListData
	{
		public long character_sn;
		public string character_name;
		public int character_lev;
		public DateTime reg_date;
	}
}
