/*
 * Wraps a single remaining-seconds count.
 */
namespace BMNet
{
	public class ProcTimeInfo
	{
		public int remain_sec;
	}
}
