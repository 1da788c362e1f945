// Stand-in for Daikon Forge's dfTextureSprite (GUI plug-in): shows a texture. Nothing is drawn.
using UnityEngine;

public class dfTextureSprite : dfControl
{
	[SerializeField] protected Texture texture;

	public Texture Texture
	{
		get { return texture; }
		set { texture = value; }
	}
}
