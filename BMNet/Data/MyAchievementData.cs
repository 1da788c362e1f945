/*
 * Same index, grade and count shape as AchievementUpdateData, used in answers.
 */
namespace BMNet
{
	public class MyAchievementData
	{
		public int index;
		public int grade;
		public int count;
	}
}
