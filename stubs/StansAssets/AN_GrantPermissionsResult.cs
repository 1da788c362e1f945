// Stand-in for AN_GrantPermissionsResult (Stan's Assets Android Native): the answer to a permission request, per permission.
using System.Collections.Generic;

public class AN_GrantPermissionsResult
{
	public Dictionary<AN_Permission, AN_PermissionState> RequestedPermissionsState = new Dictionary<AN_Permission, AN_PermissionState>();
}
