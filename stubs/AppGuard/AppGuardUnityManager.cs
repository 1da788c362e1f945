// Stand-in for AppGuardUnityManager (AppGuard anti-cheat): checks nothing and passes nothing; it records what it is told, detects nothing and never answers a server authentication.
using System;

public class AppGuardUnityManager
{
	private static AppGuardUnityManager instance;

	private string uniqueClientId;
	private int authenticationTimeout;
	private Action<string> authenticationCallback;
	private string userId;

	public static AppGuardUnityManager Instance
	{
		get
		{
			if (instance == null)
				instance = new AppGuardUnityManager();
			return instance;
		}
	}

	public void setUniqueClientId(string uniqueClientId, Action<string> callback, int timeout)
	{
		this.uniqueClientId = uniqueClientId;
		authenticationCallback = callback;
		authenticationTimeout = timeout;
	}

	public void setUserId(string userId)
	{
		this.userId = userId;
	}
}
