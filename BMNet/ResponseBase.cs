namespace BMNet
{
	// What every answer (Res_*) carries: SUCCESS or the SERVER_ERROR that refused the request.
	public class ResponseBase
	{
		public int error_code;
	}
}
