/*
 * The request adds no fields; the answer returns the friends as FriendsData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_FRIEND_LIST_REQ
	public class Req_FriendList : RequestBase
	{
	}

	// PROTOCOL_FRIEND_LIST_RES
	public class Res_FriendList : ResponseBase
	{
		public List<FriendsData> friends_data;
	}
}
