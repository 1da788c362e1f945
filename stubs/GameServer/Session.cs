// Stand-in for the game's server: one client's session, named by its cookie; login binds it to an account.
namespace GameServer
{
	public class Session
	{
		public readonly string Id;

		// The account logged in through this session (null before Req_Login).
		public Account Account;

		public Session(string id)
		{
			Id = id;
		}
	}
}
