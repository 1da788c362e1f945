/*
 * One mail entry with its attachment type, item index and count, plus seconds remaining.
 */
namespace BMNet
{
	public class PostData
	{
		public long post_sn;
		public int post_type;
		public int day_count;
		public int quest_index;
		public string target_character_name;
		public int attach_type;
		public int attach_item_index;
		public int attach_item_count;
		public int remain_sec;
	}
}
