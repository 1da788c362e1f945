namespace Ire
{
	/// <summary>
	/// 길드 화면(GuildGUI)의 탭: 목록, 창설, 정보, 멤버, 레이드
	/// </summary>
	public class GuildTabControl : TabControl
	{
		public GuildTabControl() : base()
		{
		}
	}
}
