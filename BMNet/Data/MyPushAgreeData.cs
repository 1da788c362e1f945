/*
 * Two push consent flags, push_all and push_night.
 */
namespace BMNet
{
	public class MyPushAgreeData
	{
		public bool push_all;
		public bool push_night;
	}
}
