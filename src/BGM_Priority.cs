namespace Ire
{
	/// <summary>
	/// 배경음과 그 우선순위 (우선순위가 높은 요청이 재생된다)
	/// </summary>
	[System.Serializable]
	public class BGM_Priority
	{
		public string audio_id;
		public int priority;

		public BGM_Priority(string audio_id, int priority)
		{
			this.audio_id = audio_id;
			this.priority = priority;
		}
	}
}
