// Stand-in for Daikon Forge's dfTweenPlayableBase (GUI plug-in): the base of everything that plays over time (tweens, tween groups, sprite animations).
using UnityEngine;

public abstract class dfTweenPlayableBase : MonoBehaviour
{
	public abstract void Play();
	public abstract void Stop();
	public abstract void Reset();
}
