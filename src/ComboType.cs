namespace Ire
{
	/// <summary>
	/// 콤보 단계
	/// </summary>
	public enum ComboType
	{
		None = 0,
		Start,
		Mid,
		End,
		DASH,
	}
}
