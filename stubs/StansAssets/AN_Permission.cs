// Stand-in for AN_Permission (Stan's Assets Android Native): the Android permissions the game asks for.
public enum AN_Permission
{
	ACCESS_FINE_LOCATION,
	WRITE_EXTERNAL_STORAGE,
}
