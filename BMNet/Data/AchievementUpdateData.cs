/*
 * Holds an index, grade and count, sent in the requests' achieve_update_datas lists.
 */
namespace BMNet
{
	public class AchievementUpdateData
	{
		public int index;
		public int grade;
		public int count;
	}
}
