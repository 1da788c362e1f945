namespace Ire
{
	/// <summary>
	/// 어펙트 타입 (이름은 Affect_ 클래스 이름과 같음)
	/// </summary>
	public enum AffectType
	{
		None = 0,
		Damage,
		Invincible,
		PowerUp,
		DefenseUp,
		SuddenDeath,
		Stun,
		Weak,
		Poison,
		Explosion,
		Fall,
		Groggy,
		HPRecover,
		KillMySelf,
		Parry,
	}
}
