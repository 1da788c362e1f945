// Stand-in for Daikon Forge's dfFocusEventArgs (GUI plug-in): which control got and which lost the input focus.
public class dfFocusEventArgs : dfControlEventArgs
{
	public dfControl GotFocus { get; private set; }
	public dfControl LostFocus { get; private set; }

	public dfFocusEventArgs(dfControl source, dfControl gotFocus, dfControl lostFocus) : base(source)
	{
		GotFocus = gotFocus;
		LostFocus = lostFocus;
	}
}
