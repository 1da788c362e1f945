// Stand-in for GP_ConnectionResultCode (Stan's Assets Android Native): how a Google Play sign-in attempt ended.
public enum GP_ConnectionResultCode
{
	SUCCESS,
	USER_CANCELED,
	SIGN_IN_FAILED,
}
