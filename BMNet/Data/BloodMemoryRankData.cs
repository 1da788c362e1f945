/*
 * One ranking entry for the blood memory answers; date_new_record is nullable, so an entry may
 * carry no record date.
 */
using System;

namespace BMNet
{
	public class BloodMemoryRankData
	{
		public int rank_no;
		public long character_sn;
		public string character_name;
		public string guild_name;
		public int guild_emblem;
		public int try_count;
		public int try_count_new_record;
		public DateTime? date_new_record;
		public float clear_time;
	}
}
