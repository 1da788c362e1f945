/*
 * Empty request; the response returns post_list in the shape PostAttachReceive also returns.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_POST_LIST_REQ
	public class Req_PostList : RequestBase
	{
	}

	// PROTOCOL_POST_LIST_RES
	public class Res_PostList : ResponseBase
	{
		public List<PostData> post_list;
	}
}
