namespace Ire
{
	/// <summary>
	/// 속성 타입
	/// </summary>
	public enum ElementType
	{
		None = 0,
		Fire,
		Wind,
		Electronic,
		Darkness,
	}
}
