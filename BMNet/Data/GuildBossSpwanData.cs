/*
 * A boss index with the seconds remaining for it.
 */
namespace BMNet
{
	public class GuildBossSpwanData
	{
		public int boss_index;
		public int remain_sec;
	}
}
