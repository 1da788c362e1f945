// Stand-in for GrayscaleEffect (grayscale camera image effect): draws nothing here; it only keeps whether its fade was started.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour
{
	private bool fading;

	public void StartFade()
	{
		fading = true;
	}
}
