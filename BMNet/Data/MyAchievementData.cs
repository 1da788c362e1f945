namespace BMNet
{
	public class MyAchievementData
	{
		public int index;
	}
}
