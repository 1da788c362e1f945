/*
 * Empty request; the response returns recipe_indexes as a JSON array of ints.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_RECIPE_UNLOCK_LIST_REQ
	public class Req_RecipeUnlockedList : RequestBase
	{
	}

	// PROTOCOL_RECIPE_UNLOCK_LIST_RES
	public class Res_RecipeUnlockedList : ResponseBase
	{
		public List<int> recipe_indexes;
	}
}
