// Stand-in for Daikon Forge's dfTweenPlayableBase (GUI plug-in): the base of everything that plays over time (tweens, tween groups, sprite animations); raises TweenCompleted when it has played through.
using UnityEngine;

public delegate void TweenNotification(dfTweenPlayableBase sender);

public abstract class dfTweenPlayableBase : MonoBehaviour
{
	public event TweenNotification TweenCompleted;

	public abstract void Play();
	public abstract void Stop();
	public abstract void Reset();

	protected void OnCompleted()
	{
		if (TweenCompleted != null)
			TweenCompleted(this);
	}
}
