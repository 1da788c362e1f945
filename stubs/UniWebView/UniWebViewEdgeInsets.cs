// Stand-in for UniWebViewEdgeInsets (web view plug-in): the web view's margins from the screen edges.
public class UniWebViewEdgeInsets
{
	private readonly int top;
	private readonly int left;
	private readonly int bottom;
	private readonly int right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}
