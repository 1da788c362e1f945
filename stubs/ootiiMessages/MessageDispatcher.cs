// Stand-in for com.ootii.Messages (ootii message dispatcher plug-in): the scripts only import the namespace and call nothing in it, so this holds no members.
namespace com.ootii.Messages
{
	public static class MessageDispatcher
	{
	}
}
