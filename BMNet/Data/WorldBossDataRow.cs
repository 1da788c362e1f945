/*
 * A world boss index with its remaining seconds.
 */
namespace BMNet
{
	public class WorldBossDataRow
	{
		public int index;
		public int remain_sec;
	}
}
