// Stand-in for UniWebView (web view plug-in): Load opens the address (StandIn.Engine.PageOpened), but no web page can be fetched or shown here, so it reports at once that loading failed and the view stays hidden.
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
		UnityEngine.StandIn.Engine.OpenPage("web view " + url);
		if (OnLoadComplete != null)
			OnLoadComplete(this, false, "No web view is available to load " + url);
	}

	/// <summary>
	/// Only records the flag; unlike the plug-in, nothing is displayed.
	/// </summary>
	public void Show(bool fade, UniWebViewTransitionEdge direction, float duration)
	{
		shown = true;
	}

	public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration)
	{
		shown = false;
	}
}
