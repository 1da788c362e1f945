namespace Ire
{
	/// <summary>
	/// 캐릭터 공용 정의
	/// </summary>
	public static class CharacterMgr
	{
		/// <summary>
		/// 캐릭터 클래스 (핏빛 기억 퀘스트는 클래스별 난이도(QuestLevel)로 나뉜다)
		/// </summary>
		public enum CharacterClass
		{
			Warrior = 1,
		}
	}
}
