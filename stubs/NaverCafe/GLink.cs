// Stand-in for GLink (Naver Cafe SDK): keeps the settings it is given; the cafe's home or an article opens outside the game (StandIn.Engine.PageOpened).
public class GLink
{
	private static GLink shared;

	private bool useWidgetVideoRecord = true;
	private bool showWidgetWhenUnloadSDK = true;
	private string channelCode;
	private string gameUserId;

	public static GLink sharedInstance()
	{
		if (shared == null)
			shared = new GLink();
		return shared;
	}

	public void setUseWidgetVideoRecord(bool use)
	{
		useWidgetVideoRecord = use;
	}

	public void setShowWidgetWhenUnloadSDK(bool show)
	{
		showWidgetWhenUnloadSDK = show;
	}

	public void setChannelCode(string code)
	{
		channelCode = code;
	}

	public void syncGameUserId(string id)
	{
		gameUserId = id;
	}

	public void executeHome()
	{
		UnityEngine.StandIn.Engine.OpenPage("cafe " + channelCode + " home");
	}

	public void executeArticle(int articleId)
	{
		UnityEngine.StandIn.Engine.OpenPage("cafe " + channelCode + " article " + articleId);
	}

	public void stop()
	{
	}
}
