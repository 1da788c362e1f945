namespace BMNet
{
	// What every request (Req_*) is.
	public class RequestBase
	{
	}
}
