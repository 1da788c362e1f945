// Stand-in for Daikon Forge's dfTweenComponent<T> (GUI plug-in): moves a value from StartValue to EndValue over Length seconds, one step a frame, setting the Target member of a component to it; then it is completed.
using UnityEngine;

public abstract class dfTweenComponent<T> : dfTweenPlayableBase
{
	// The member the tween drives, e.g. a control's "RelativePosition" or "Opacity".
	public dfComponentMemberInfo Target;
	[SerializeField] protected T startValue;
	[SerializeField] protected T endValue;
	[SerializeField] protected float length = 1f;

	bool playing;
	float elapsed;

	public T StartValue
	{
		get { return startValue; }
		set { startValue = value; }
	}

	public T EndValue
	{
		get { return endValue; }
		set { endValue = value; }
	}

	// The value between a and b at t in 0..1.
	protected abstract T Evaluate(T a, T b, float t);

	public override void Play()
	{
		elapsed = 0f;
		playing = true;
		Apply(startValue);
	}

	public override void Stop()
	{
		playing = false;
	}

	public bool IsPlaying
	{
		get { return playing; }
	}

	public override void Reset()
	{
		playing = false;
		elapsed = 0f;
		Apply(startValue);
	}

	void Update()
	{
		if (!playing)
			return;
		elapsed += Time.deltaTime;
		if (elapsed >= length)
		{
			playing = false;
			Apply(endValue);
			OnCompleted();
			return;
		}
		Apply(Evaluate(startValue, endValue, elapsed / length));
	}

	void Apply(T value)
	{
		if (Target != null)
			Target.SetValue(value);
	}
}
