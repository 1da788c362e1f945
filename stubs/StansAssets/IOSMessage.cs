// Stand-in for IOSMessage (Stan's Assets IOS Native): a native alert; none can show here, so it is only kept and never closes by itself.
using System;

public class IOSMessage
{
	public event Action OnComplete;

	private readonly string title;
	private readonly string message;

	private IOSMessage(string title, string message)
	{
		this.title = title;
		this.message = message;
	}

	public static IOSMessage Create(string title, string message)
	{
		return new IOSMessage(title, message);
	}
}
