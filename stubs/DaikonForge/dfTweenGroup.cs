// Stand-in for Daikon Forge's dfTweenGroup (GUI plug-in): plays, stops and resets a set of tweens together.
using System.Collections.Generic;

public class dfTweenGroup : dfTweenPlayableBase
{
	public List<dfTweenPlayableBase> Tweens = new List<dfTweenPlayableBase>();

	public override void Play()
	{
		foreach (dfTweenPlayableBase tween in Tweens)
		{
			if (tween != null)
				tween.Play();
		}
	}

	public override void Stop()
	{
		foreach (dfTweenPlayableBase tween in Tweens)
		{
			if (tween != null)
				tween.Stop();
		}
	}

	public override void Reset()
	{
		foreach (dfTweenPlayableBase tween in Tweens)
		{
			if (tween != null)
				tween.Reset();
		}
	}
}
