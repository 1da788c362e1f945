/*
 * Sends one achievement entry; the answer returns an item and the remaining gem, gold and bone.
 */
namespace BMNet
{
	// PROTOCOL_GET_ACHIEVE_REWARD_REQ
	public class Req_GetAchieveReward : RequestBase
	{
		/// <summary>
		/// Starts as a new instance, so index, grade and count read 0 until set.
		/// </summary>
		public AchievementUpdateData achieve_data = new AchievementUpdateData();
	}

	// PROTOCOL_GET_ACHIEVE_REWARD_RES
	public class Res_GetAchieveReward : ResponseBase
	{
		public InventoryData item;
		public int remain_gem;
		public int remain_gold;
		public int remain_bone;
	}
}
