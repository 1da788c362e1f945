namespace Ire
{
	/// <summary>
	/// 상태이상 타입
	/// </summary>
	public enum AbnormalType
	{
		None = 0,
		Stun,
		Weak,
		Poison,
		Explosion,
	}
}
