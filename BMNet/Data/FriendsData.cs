/*
 * One player entry in the friend answers; both dates are plain DateTime and read DateTime.MinValue
 * when unset.
 */
using System;

namespace BMNet
{
	public class FriendsData
	{
		public long character_sn;
		public string character_name;
		public long character_exp;
		public string guild_name;
		public int guild_emblem;
		public bool isLogin;
		public DateTime last_login_date;
		public DateTime summon_date;
		public long request_sn;
	}
}
