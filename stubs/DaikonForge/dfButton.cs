// Stand-in for Daikon Forge's dfButton (GUI plug-in): a clickable button with a text and its state sprites and colours. Nothing is drawn.
using UnityEngine;

public class dfButton : dfControl
{
	[SerializeField] protected string text = "";
	[SerializeField] protected Color32 textColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 focusTextColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 normalColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 focusColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected string backgroundSprite;
	[SerializeField] protected string focusSprite;
	[SerializeField] protected string hoverSprite;
	[SerializeField] protected string pressedSprite;

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public Color32 TextColor
	{
		get { return textColor; }
		set { textColor = value; }
	}

	public Color32 FocusTextColor
	{
		get { return focusTextColor; }
		set { focusTextColor = value; }
	}

	public Color32 NormalBackgroundColor
	{
		get { return normalColor; }
		set { normalColor = value; }
	}

	public Color32 FocusBackgroundColor
	{
		get { return focusColor; }
		set { focusColor = value; }
	}

	public string BackgroundSprite
	{
		get { return backgroundSprite; }
		set { backgroundSprite = value; }
	}

	public string FocusSprite
	{
		get { return focusSprite; }
		set { focusSprite = value; }
	}

	public string HoverSprite
	{
		get { return hoverSprite; }
		set { hoverSprite = value; }
	}

	public string PressedSprite
	{
		get { return pressedSprite; }
		set { pressedSprite = value; }
	}
}
