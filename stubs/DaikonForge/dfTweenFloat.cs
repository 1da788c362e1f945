// Stand-in for Daikon Forge's dfTweenFloat (GUI plug-in): a tween of a float.
using UnityEngine;

public class dfTweenFloat : dfTweenComponent<float>
{
	protected override float Evaluate(float a, float b, float t)
	{
		return Mathf.Lerp(a, b, t);
	}
}
