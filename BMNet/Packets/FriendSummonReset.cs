/*
 * The request adds no fields; the answer returns the friend list and the remaining gem.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_FRIEND_SUMMON_RESET_REQ
	public class Req_FriendSummonReset : RequestBase
	{
	}

	// PROTOCOL_FRIEND_SUMMON_RESET_RES
	public class Res_FriendSummonReset : ResponseBase
	{
		public List<FriendsData> friends_data;
		public int remain_gem;
	}
}
