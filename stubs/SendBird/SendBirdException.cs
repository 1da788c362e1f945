// Stand-in for SendBird.SendBirdException (SendBird SDK): the error a SendBird callback receives.
using System;

namespace SendBird
{
	public class SendBirdException : Exception
	{
		internal SendBirdException(string message) : base(message)
		{
		}
	}
}
