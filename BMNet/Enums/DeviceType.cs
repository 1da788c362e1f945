/*
 * Device kinds stored in a byte, where Android is an alias of GOOGLE.
 */
namespace BMNet
{
	public enum DeviceType : byte
	{
		ETC = 0,
		IOS = 1,
		GOOGLE = 2,
		Android = GOOGLE,
		Windows = 3
	}
}
