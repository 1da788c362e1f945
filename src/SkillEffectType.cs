namespace Ire
{
	/// <summary>
	/// 스킬 효과 타입 (서버 버프 type 값)
	/// </summary>
	public enum SkillEffectType
	{
		Gasoline = 101,	// 에코 버프
	}
}
