/*
 * Request sends one index; the response returns an index and remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_RECIPE_UNLOCK_REQ
	public class Req_RecipeUnlock : RequestBase
	{
		public int index;
	}

	// PROTOCOL_RECIPE_UNLOCK_RES
	public class Res_RecipeUnlock : ResponseBase
	{
		public int index;
		public int remain_gem;
	}
}
