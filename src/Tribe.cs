/// <summary>
/// 종족 (몬스터 레이어 이름과 같음)
/// </summary>
public enum Tribe
{
	None = 0,
	Nightmare,
	Fallen,
	Giant,
	Fairy,
}
