// Stand-in for AndroidMessage (Stan's Assets Android Native): a native message box; none can show here, so it is only kept and never closes by itself.
using System;

public class AndroidMessage
{
	public event Action<AndroidDialogResult> ActionComplete;

	private readonly string title;
	private readonly string message;

	private AndroidMessage(string title, string message)
	{
		this.title = title;
		this.message = message;
	}

	public static AndroidMessage Create(string title, string message)
	{
		return new AndroidMessage(title, message);
	}
}
