// Stand-in for Daikon Forge's dfProgressBar (GUI plug-in): a value kept between a minimum and a maximum, with its bar colour. Nothing is drawn.
using UnityEngine;

public class dfProgressBar : dfControl
{
	[SerializeField] protected float minValue = 0f;
	[SerializeField] protected float maxValue = 1f;
	[SerializeField] protected float rawValue = 0f;
	[SerializeField] protected Color32 progressColor = new Color32(255, 255, 255, 255);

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
		set { rawValue = Mathf.Clamp(value, minValue, maxValue); }
	}

	public Color32 ProgressColor
	{
		get { return progressColor; }
		set { progressColor = value; }
	}
}
