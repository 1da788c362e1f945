// Stand-in for Exploder.DeactivateOptions (Exploder mesh-explosion plug-in): whether fragments are put away after a timeout.
namespace Exploder
{
	public enum DeactivateOptions
	{
		None,
		Timeout,
	}
}
