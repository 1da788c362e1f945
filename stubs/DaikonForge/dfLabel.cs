// Stand-in for Daikon Forge's dfLabel (GUI plug-in): a text label; keeps its text and text settings. Nothing is drawn.
using UnityEngine;

public class dfLabel : dfControl
{
	[SerializeField] protected string text = "";
	[SerializeField] protected Color32 bottomColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 outlineColor = new Color32(0, 0, 0, 255);
	[SerializeField] protected float textScale = 1f;
	[SerializeField] protected bool processMarkup;
	[SerializeField] protected bool wordWrap;
	[SerializeField] protected bool autoHeight;
	[SerializeField] protected string backgroundSprite;

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color32 BottomColor
	{
		get { return bottomColor; }
		set { bottomColor = value; }
	}

	public Color32 OutlineColor
	{
		get { return outlineColor; }
		set { outlineColor = value; }
	}

	public float TextScale
	{
		get { return textScale; }
		set { textScale = value; }
	}

	public bool ProcessMarkup
	{
		get { return processMarkup; }
		set { processMarkup = value; }
	}

	public bool WordWrap
	{
		get { return wordWrap; }
		set { wordWrap = value; }
	}

	public bool AutoHeight
	{
		get { return autoHeight; }
		set { autoHeight = value; }
	}

	public string BackgroundSprite
	{
		get { return backgroundSprite; }
		set { backgroundSprite = value; }
	}
}
