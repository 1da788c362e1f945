namespace Ire
{
	/// <summary>
	/// 액션의 대상
	/// </summary>
	public enum Target
	{
		ToEnemy = 0,
		ToMe,
	}
}
