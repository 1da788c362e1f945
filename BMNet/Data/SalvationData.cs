/*
 * One salvation participant with a win point and play and win flags.
 */
namespace BMNet
{
	public class SalvationData
	{
		public long character_sn;
		public string character_name;
		public int head_item_index;
		public int win_point;
		public bool isplay;
		public bool iswin;
	}
}
