namespace Ire
{
	/// <summary>
	/// 보너스 버프 타입 (서버 버프 type 값)
	/// </summary>
	public enum BonusBuffType
	{
		ECO = 101,
	}
}
