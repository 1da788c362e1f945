namespace Ire
{
	/// <summary>
	/// 모험 행적(컬렉션) 분류
	/// </summary>
	public enum CollectionType
	{
		/// <summary>
		/// Weapon is 0 and the others follow by one, so reordering changes stored values.
		/// </summary>
		Weapon = 0,
		Armor,
		Accessory,
	}
}
