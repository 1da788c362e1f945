/*
 * The request adds no fields to RequestBase; the answer returns remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_AD_REWARD_REQ
	public class Req_AdReward : RequestBase
	{
	}

	// PROTOCOL_AD_REWARD_RES
	public class Res_AdReward : ResponseBase
	{
		public int remain_gem;
	}
}
