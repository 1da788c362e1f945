namespace Ire
{
	/// <summary>
	/// 아이템 상태 (InventoryData.item_state 값)
	/// </summary>
	public enum ItemState
	{
		None = 0,
		Equip = 1,
	}
}
