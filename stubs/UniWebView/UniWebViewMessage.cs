// Stand-in for UniWebViewMessage (web view plug-in): a message a web page sends to the game, by its path.
public struct UniWebViewMessage
{
	public string path;
}
