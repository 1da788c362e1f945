/*
 * Sign-in account kinds in a byte, the same width as Req_AddDevice.sns_type.
 */
namespace BMNet
{
	public enum SnsType : byte
	{
		OWN = 0,
		GOOGLE = 1,
		EMAIL = 2
	}
}
