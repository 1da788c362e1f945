// Stand-in for Daikon Forge's dfTweenGroup (GUI plug-in): plays, stops and resets a set of tweens together; completed once they all have (at the next frame when it has none).
using System.Collections.Generic;

public class dfTweenGroup : dfTweenPlayableBase
{
	public List<dfTweenPlayableBase> Tweens = new List<dfTweenPlayableBase>();

	bool playing;
	int completed;

	public override void Play()
	{
		playing = true;
		completed = 0;
		foreach (dfTweenPlayableBase tween in Tweens)
		{
			if (tween != null)
			{
				tween.TweenCompleted -= OnTweenCompleted;
				tween.TweenCompleted += OnTweenCompleted;
				tween.Play();
			}
		}
	}

	void OnTweenCompleted(dfTweenPlayableBase sender)
	{
		completed++;
	}

	void Update()
	{
		if (playing && completed >= Tweens.FindAll(t => t != null).Count)
		{
			playing = false;
			OnCompleted();
		}
	}

	public override void Stop()
	{
		playing = false;
		foreach (dfTweenPlayableBase tween in Tweens)
		{
			if (tween != null)
				tween.Stop();
		}
	}

	public override void Reset()
	{
		playing = false;
		foreach (dfTweenPlayableBase tween in Tweens)
		{
			if (tween != null)
				tween.Reset();
		}
	}
}
