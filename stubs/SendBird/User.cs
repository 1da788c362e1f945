// Stand-in for SendBird.User (SendBird SDK): a chat user, by id, with the nickname it was given.
namespace SendBird
{
	public class User
	{
		internal User(string userId)
		{
			UserId = userId;
			Nickname = string.Empty;
		}

		public string UserId { get; private set; }
		public string Nickname { get; internal set; }
	}
}
