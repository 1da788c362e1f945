namespace Ire
{
	/// <summary>
	/// 죽을 때 몸이 부서지는 방식
	/// </summary>
	public enum DestructionType
	{
		None = 0,	// 바로 사라짐
		Normal,		// 죽는 애니메이션
		Cut,		// 잘림
		Blast,		// 폭발
		Slash,		// 베임
	}
}
