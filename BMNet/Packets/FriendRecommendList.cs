/*
 * The request adds no fields; the answer returns recommended players in the same FriendsData
 * shape.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_FRIEND_RECOMMEND_LIST_REQ
	public class Req_FriendRecommendList : RequestBase
	{
	}

	// PROTOCOL_FRIEND_RECOMMEND_LIST_RES
	public class Res_FriendRecommendList : ResponseBase
	{
		public List<FriendsData> recommend_data;
	}
}
