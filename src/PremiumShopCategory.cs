namespace Ire
{
	/// <summary>
	/// 프리미엄 상점 카테고리 (상점 탭 순서)
	/// </summary>
	public enum PremiumShopCategory
	{
		RECOMMENDED = 0,
		EXTINCTION,
		RACE,
		WASTELAND,
		ACT,
		TEMPLE,
		BLACKMARKET,		// 수상한 인물의 상점 (탭 없음)
	}
}
