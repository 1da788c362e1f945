namespace Ire
{
	/// <summary>
	/// 공용 정의
	/// </summary>
	public static class Def
	{
		/// <summary>
		/// 아이템 상태 (InventoryData.item_state 값, ItemState 와 같음)
		/// </summary>
		public enum eItemState
		{
			eIS_NONE = ItemState.None,
		}
	}
}
