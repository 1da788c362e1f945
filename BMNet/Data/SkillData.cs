/*
 * One item skill index with its points, as InventoryData.items_skill lists them.
 */
namespace BMNet
{
	public class SkillData
	{
		public int skill_index;
		public int skill_point;
	}
}
