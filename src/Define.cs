namespace Ire
{
	/// <summary>
	/// 게임 상수
	/// </summary>
	public static class Define
	{
		// 플레이어 최대 레벨
		public const int MaxPlayerLv = 60;
	}
}
