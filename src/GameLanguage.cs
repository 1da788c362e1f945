namespace Ire
{
	/// <summary>
	/// 게임 언어 (서버에는 int로 전송)
	/// </summary>
	public enum GameLanguage
	{
		KR = 0,
		EN,
		JP,
		CS,		// 중국어 간체
		CT,		// 중국어 번체
		FR,
		DE,
		IT,
		RU,
		ES,
		TH,
		VN,
		BR,		// 포르투갈어(브라질)
	}
}
