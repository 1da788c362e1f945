// Stand-in for the game's server: an account's mailbox and collection books, as the server keeps them.
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
	public partial class Account
	{
		// The gift step counts the days of the Lete gift; past its last day the gift is over.
		public const int LeteGiftDays = 7;

		// Mails wait in the box until received or expired; each gets a serial number.
		public List<Mail> Mails = new List<Mail>();
		public long LastPostSn;

		// The collection books whose rewards were taken: per book (type, index) the highest grade taken.
		public List<CollectionData> Collections = new List<CollectionData>();

		public void SendMail(PostData post, DateTime expires)
		{
			post.post_sn = ++LastPostSn;
			Mails.Add(new Mail { Post = post, Expires = expires });
		}
	}

	// A mail in the box and when it expires.
	public class Mail
	{
		public PostData Post;
		public DateTime Expires;
	}
}
