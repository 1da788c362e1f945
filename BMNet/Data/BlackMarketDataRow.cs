/*
 * One row of Res_BlackMarketList.data, carrying only an integer Index.
 */
namespace BMNet
{
	public class BlackMarketDataRow
	{
		public int Index;
	}
}
