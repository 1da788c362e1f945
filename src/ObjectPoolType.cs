/*
 * Names the pooled affect kinds by taking each member's integer value straight from the matching
 * ObjectFactory.ObjectType member, so a cast between the two enums keeps the same kind.
 */
namespace Ire
{
	/// <summary>
	/// ObjectFactory 가 만든 객체의 풀 타입 (ObjectFactory.ObjectType 과 같은 값)
	/// </summary>
	public enum ObjectPoolType
	{
		/// <summary>
		/// Values are copied rather than numbered here, so renumbering ObjectType moves these
		/// values too. A kind added to ObjectType needs its own member here before it can be named
		/// as a pool type.
		/// </summary>
		None = (int)ObjectFactory.ObjectType.None,
		Affect_Damage = (int)ObjectFactory.ObjectType.Affect_Damage,
		Affect_Invincible = (int)ObjectFactory.ObjectType.Affect_Invincible,
		Affect_PowerUp = (int)ObjectFactory.ObjectType.Affect_PowerUp,
		Affect_DefenseUp = (int)ObjectFactory.ObjectType.Affect_DefenseUp,
		Affect_SuddenDeath = (int)ObjectFactory.ObjectType.Affect_SuddenDeath,
		Affect_Stun = (int)ObjectFactory.ObjectType.Affect_Stun,
		Affect_Weak = (int)ObjectFactory.ObjectType.Affect_Weak,
		Affect_Poison = (int)ObjectFactory.ObjectType.Affect_Poison,
		Affect_Explosion = (int)ObjectFactory.ObjectType.Affect_Explosion,
		Affect_Fall = (int)ObjectFactory.ObjectType.Affect_Fall,
		Affect_Groggy = (int)ObjectFactory.ObjectType.Affect_Groggy,
		Affect_HPRecover = (int)ObjectFactory.ObjectType.Affect_HPRecover,
		Affect_KillMySelf = (int)ObjectFactory.ObjectType.Affect_KillMySelf,
		Affect_Parry = (int)ObjectFactory.ObjectType.Affect_Parry,
	}
}
