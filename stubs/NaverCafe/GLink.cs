// Stand-in for GLink (Naver Cafe SDK): the cafe cannot be opened here; it keeps the settings it is given and opens nothing.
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
	}

	public void executeArticle(int articleId)
	{
	}

	public void stop()
	{
	}
}
