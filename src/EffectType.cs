namespace Ire
{
	/// <summary>
	/// 캐릭터 버프 효과 타입 (서버 버프 type 값)
	/// </summary>
	public enum EffectType
	{
		AddExp = 101,	// 에코 (경험치/자동 원정)
	}
}
