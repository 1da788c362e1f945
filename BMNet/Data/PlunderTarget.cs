/*
 * A candidate character to plunder, with its expedition index, level and total product.
 */
namespace BMNet
{
	public class PlunderTarget
	{
		public long character_sn;
		public string character_name;
		public long character_exp;
		public bool isLogin;
		public int expedition_index;
		public int expedition_level;
		public int total_product;
	}
}
