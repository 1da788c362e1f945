// Stand-in for Daikon Forge's dfWebSprite (GUI plug-in): a texture sprite whose image is downloaded from a URL the scene sets. There are no images to download or decode here, so DownloadComplete is only kept for its subscribers.
using UnityEngine;

public class dfWebSprite : dfTextureSprite
{
	// Called with the downloaded texture once a download completes.
	public DownloadCompleteEventHandler DownloadComplete;

	public delegate void DownloadCompleteEventHandler(dfControl control, Texture texture);
}
