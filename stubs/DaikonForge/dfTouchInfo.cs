// Stand-in for Daikon Forge's dfTouchInfo (GUI plug-in): one finger's touch.
using UnityEngine;

public struct dfTouchInfo
{
	public int fingerId;
	public Vector2 position;
}
