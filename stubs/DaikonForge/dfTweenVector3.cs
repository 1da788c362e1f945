// Stand-in for Daikon Forge's dfTweenVector3 (GUI plug-in): a tween of a Vector3 (e.g. a control's RelativePosition).
using UnityEngine;

public class dfTweenVector3 : dfTweenComponent<Vector3>
{
	protected override Vector3 Evaluate(Vector3 a, Vector3 b, float t)
	{
		return Vector3.Lerp(a, b, t);
	}
}
