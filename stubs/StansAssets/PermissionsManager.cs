// Stand-in for PermissionsManager (Stan's Assets Android Native): Android runtime permissions; no one here refuses, so a requested permission is granted.
using System;
using System.Collections.Generic;

public class PermissionsManager : SA.Common.Pattern.Singleton<PermissionsManager>
{
	public static event Action<AN_GrantPermissionsResult> ActionPermissionsRequestCompleted;

	private static readonly HashSet<AN_Permission> granted = new HashSet<AN_Permission>();

	public static bool IsPermissionGranted(AN_Permission permission)
	{
		return granted.Contains(permission);
	}

	// Android asks to explain a permission only after the user refused it once; nothing is refused here.
	public static bool ShouldShowRequestPermission(AN_Permission permission)
	{
		return false;
	}

	/// <summary>
	/// The result event fires before this returns, unlike Android, which answers later once the
	/// user chooses.
	/// </summary>
	public void RequestPermissions(params AN_Permission[] permissions)
	{
		var result = new AN_GrantPermissionsResult();
		foreach (AN_Permission permission in permissions)
		{
			granted.Add(permission);
			result.RequestedPermissionsState[permission] = AN_PermissionState.GRANTED;
		}

		if (ActionPermissionsRequestCompleted != null)
			ActionPermissionsRequestCompleted(result);
	}
}
