/*
 * The request adds no fields; the answer lists requests as FriendsData, whose request_sn is what
 * Req_FriendAccept takes.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_FRIEND_REQUEST_LIST_REQ
	public class Req_FriendRequestList : RequestBase
	{
	}

	// PROTOCOL_FRIEND_REQUEST_LIST_RES
	public class Res_FriendRequestList : ResponseBase
	{
		public List<FriendsData> request_data;
	}
}
