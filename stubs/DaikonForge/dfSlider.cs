// Stand-in for Daikon Forge's dfSlider (GUI plug-in): a value kept between a minimum and a maximum; a change raises ValueChanged. Nothing is drawn.
using UnityEngine;

public class dfSlider : dfControl
{
	[SerializeField] protected float minValue = 0f;
	[SerializeField] protected float maxValue = 100f;
	[SerializeField] protected float rawValue = 0f;

	public event PropertyChangedEventHandler<float> ValueChanged;

	public float MinValue
	{
		get { return minValue; }
		set
		{
			minValue = value;
			if (maxValue < minValue)
				maxValue = minValue;
			Value = rawValue;
		}
	}

	public float MaxValue
	{
		get { return maxValue; }
		set
		{
			maxValue = value;
			if (minValue > maxValue)
				minValue = maxValue;
			Value = rawValue;
		}
	}

	public float Value
	{
		get { return rawValue; }
		set
		{
			float clamped = Mathf.Clamp(value, minValue, maxValue);
			if (clamped == rawValue)
				return;
			rawValue = clamped;
			if (ValueChanged != null)
				ValueChanged(this, rawValue);
		}
	}
}
