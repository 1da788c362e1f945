// Stand-in for Daikon Forge's dfMouseEventArgs (GUI plug-in): a mouse event's position and movement.
using UnityEngine;

public class dfMouseEventArgs : dfControlEventArgs
{
	// Where the pointer is, in GUI coordinates (the source control's centre for a simulated tap).
	public Vector2 Position { get; set; }
	public Vector2 MoveDelta { get; set; }

	public dfMouseEventArgs(dfControl source) : base(source)
	{
		if (source != null)
			Position = source.GetAbsolutePosition() + source.Size * 0.5f;
	}
}
