// Stand-in for UniWebViewTransitionEdge (web view plug-in): the edge a web view slides in from or out to.
public enum UniWebViewTransitionEdge
{
	None,
}
