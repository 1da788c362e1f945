// Stand-in for GooglePlayConnectionResult (Stan's Assets Android Native): the answer to a Google Play sign-in attempt.
public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	internal GooglePlayConnectionResult(GP_ConnectionResultCode code)
	{
		this.code = code;
	}

	public bool IsSuccess
	{
		get { return code == GP_ConnectionResultCode.SUCCESS; }
	}
}
