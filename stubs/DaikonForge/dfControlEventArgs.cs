// Stand-in for Daikon Forge's dfControlEventArgs (GUI plug-in): the base of the event arguments; names the control the event started on.
public class dfControlEventArgs
{
	public dfControl Source { get; private set; }

	public dfControlEventArgs(dfControl source)
	{
		Source = source;
	}
}
