namespace Ire
{
	/// <summary>
	/// 아레나 로비의 방 목록
	/// 입장을 요청한 방은 결과가 올 때까지 다시 누를 수 없다.
	/// </summary>
	public class ArenaLobbyMgr : SingletonMonoBehaviour<ArenaLobbyMgr>
	{
		private StateArenaRoom m_selectedRoom = null;

		public void SelectJoinRoom(StateArenaRoom room)
		{
			if (m_selectedRoom != null && m_selectedRoom != room)
			{
				m_selectedRoom.IsChecking = false;
			}

			m_selectedRoom = room;
			if (m_selectedRoom != null)
			{
				m_selectedRoom.IsChecking = true;
			}
		}
	}
}
