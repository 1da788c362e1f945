/*
 * One expedition's state, as Res_ExpeditionEnd and Res_ExpeditionUpgrade return it in task.
 */
namespace BMNet
{
	public class ExpeditionInfo
	{
		public int expedition_index;
		public int expedition_level;
		public int expedition_status;
		public string plunder_name;
		public int remain_sec;
		public int total_sec;
		public int shield_remain_sec;
	}
}
