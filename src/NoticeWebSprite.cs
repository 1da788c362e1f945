/*
 * Keeps the sprite's width and sets its height from the downloaded texture's aspect ratio.
 */
using UnityEngine;

namespace Ire
{
	public class NoticeWebSprite : MonoBehaviour
	{
		public dfWebSprite sprite;

		private void Awake ()
		{
			sprite.DownloadComplete = OnComplete;
		}

		private void OnComplete (dfControl control, Texture texture)
		{
			float scale = sprite.Size.x / texture.width;
			sprite.Size = new Vector2 (sprite.Size.x, texture.height * scale);
		}
	}
}
