namespace Ire
{
	/// <summary>
	/// 콤보 단계
	/// </summary>
	public enum ComboType
	{
		Start = 0,
		Mid,
		End,
		DASH,
	}
}
