namespace Ire
{
	/// <summary>
	/// 캠프(대장간) 레시피 결과물 분류: SDataRecipe.ResultType 값의 다른 이름
	/// </summary>
	public static class CampRecipeCategory
	{
		public const RecipeType ITEM = RecipeType.ITEM;
	}
}
