// Stand-in for UniWebView (web view plug-in): no web page can be shown here, so Load reports at once that loading failed and the view stays hidden.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
	public event Action<UniWebView, UniWebViewMessage> OnReceivedMessage;
	public event Action<UniWebView, bool, string> OnLoadComplete;
	public event Func<UniWebView, bool> OnWebViewShouldClose;
	public event Func<UniWebView, UniWebViewOrientation, UniWebViewEdgeInsets> InsetsForScreenOreitation;

	public string url;

	private bool shown;

	public void Load()
	{
		if (OnLoadComplete != null)
			OnLoadComplete(this, false, "No web view is available to load " + url);
	}

	public void Show(bool fade, UniWebViewTransitionEdge direction, float duration)
	{
		shown = true;
	}

	public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration)
	{
		shown = false;
	}
}
