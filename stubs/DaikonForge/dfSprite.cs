// Stand-in for Daikon Forge's dfSprite (GUI plug-in): shows one sprite of an atlas by name, with a fill amount. Nothing is drawn.
using UnityEngine;

public class dfSprite : dfControl
{
	[SerializeField] protected string spriteName;
	[SerializeField] protected float fillAmount = 1f;

	public string SpriteName
	{
		get { return spriteName; }
		set { spriteName = value; }
	}

	public float FillAmount
	{
		get { return fillAmount; }
		set { fillAmount = Mathf.Clamp01(value); }
	}
}
