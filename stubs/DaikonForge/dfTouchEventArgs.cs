// Stand-in for Daikon Forge's dfTouchEventArgs (GUI plug-in): a mouse event delivered by a touch, with that touch.
public class dfTouchEventArgs : dfMouseEventArgs
{
	public dfTouchInfo Touch { get; private set; }

	public dfTouchEventArgs(dfControl source, dfTouchInfo touch) : base(source)
	{
		Touch = touch;
		Position = touch.position;
	}
}
