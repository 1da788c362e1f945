/*
 * Request sends expedition_index; the response returns a PlunderTarget, the byte plunder_massage
 * and is_retake, the flag PlunderCreate sends.
 */
namespace BMNet
{
	// PROTOCOL_PLUNDER_TASK_INFO_REQ
	public class Req_PlunderTaskInfo : RequestBase
	{
		public int expedition_index;
	}

	// PROTOCOL_PLUNDER_TASK_INFO_RES
	public class Res_PlunderTaskInfo : ResponseBase
	{
		public PlunderTarget plunder_data;
		public byte plunder_massage;
		public bool is_retake;
	}
}
