// Stand-in for UnityEngine.UnityException (Unity engine): the exception the engine throws.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
