namespace Ire
{
	public static class Util
	{
	}
}
