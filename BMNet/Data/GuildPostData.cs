/*
 * One guild post with its post type and a reward type and count.
 */
namespace BMNet
{
	public class GuildPostData
	{
		public long post_sn;
		public int post_type;
		public int reward_type;
		public int reward_count;
	}
}
