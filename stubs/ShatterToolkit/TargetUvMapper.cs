// Stand-in for ShatterToolkit.TargetUvMapper (Shatter Toolkit plug-in): the UV mapper breakable objects carry.
namespace ShatterToolkit
{
	public class TargetUvMapper : UvMapper
	{
	}
}
