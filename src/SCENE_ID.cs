namespace Ire
{
	/// <summary>
	/// 씬 ID (값은 빌드 세팅의 씬 인덱스)
	/// </summary>
	public enum SCENE_ID
	{
		Scene_None = -1,
		Scene_Init = 0,
		Scene_Update,
		Scene_Login,
		Scene_CreateCharacter,
		Scene_Loading,
		Scene_Camp,
		Scene_Guild,		// 길드 UI는 캠프 위에 additive로 로드됨 (6)
		Scene_Game,
	}
}
