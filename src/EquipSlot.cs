namespace Ire
{
	/// <summary>
	/// 장착 슬롯 (이름은 UI 컨트롤 이름과 같음)
	/// </summary>
	public enum EquipSlot
	{
		None = 0,
		Weapons,
		Head,
		Upper,
		Lower,
		Gloves,
		Boots,
		Cape,
		Bracelet,
		Earring,
		Necklace,
	}
}
