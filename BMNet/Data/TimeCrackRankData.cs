/*
 * A character's time crack tries, play seconds and rank.
 */
namespace BMNet
{
	public class TimeCrackRankData
	{
		public string character_name;
		public int play_try_count;
		public int play_time_sec;
		public int my_rank;
	}
}
