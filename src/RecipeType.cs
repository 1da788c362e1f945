namespace Ire
{
	/// <summary>
	/// 레시피 결과물 종류
	/// </summary>
	public enum RecipeType
	{
		ITEM = 0,
	}
}
