/*
 * One crack as the crack answers list it, with status_type holding a CrackStatusType.
 */
namespace BMNet
{
	public class CrackData
	{
		public CrackStatusType status_type;
		public int play_end_sec;
		public int crack_index;
		public string master_character_name;
		public int add_member_count;
	}
}
