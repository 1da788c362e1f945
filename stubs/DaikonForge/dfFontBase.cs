// Stand-in for Daikon Forge's dfFontBase (GUI plug-in): a font asset, with its base size in pixels.
using UnityEngine;

public class dfFontBase : MonoBehaviour
{
	[SerializeField] protected int fontSize = 16;

	public int FontSize
	{
		get { return fontSize; }
		set { fontSize = value; }
	}
}
