// Stand-in for Daikon Forge's dfPanel (GUI plug-in): a container control with a background sprite and colour. Nothing is drawn.
using UnityEngine;

public class dfPanel : dfControl
{
	[SerializeField] protected string backgroundSprite;
	[SerializeField] protected Color32 backgroundColor = new Color32(255, 255, 255, 255);

	public string BackgroundSprite
	{
		get { return backgroundSprite; }
		set { backgroundSprite = value; }
	}

	public Color32 BackgroundColor
	{
		get { return backgroundColor; }
		set { backgroundColor = value; }
	}
}
