// Stand-in for AN_PermissionState (Stan's Assets Android Native): whether a permission was granted.
public enum AN_PermissionState
{
	GRANTED,
	DENIED,
}
