// Stand-in for Daikon Forge's dfTweenVector2 (GUI plug-in): a tween of a Vector2 (e.g. a control's Size).
using UnityEngine;

public class dfTweenVector2 : dfTweenComponent<Vector2>
{
	protected override Vector2 Evaluate(Vector2 a, Vector2 b, float t)
	{
		return a + (b - a) * t;
	}
}
