/*
 * Deactivates its GameObject on enable when GameCore.Graphics_Level is below enableAbove,
 * comparing the enum values.
 */
using UnityEngine;

namespace Ire
{
[AddComponentMenu("Rendering/SetRenderOption")]

public class SetRenderOption : MonoBehaviour
{
	public GameCore.GraphicsLevel enableAbove;

	void OnEnable()
	{
		if (GameCore.Graphics_Level < enableAbove)
		{
			gameObject.SetActive(false);
		}
	}
}
}
