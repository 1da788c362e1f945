// Stand-in for Daikon Forge's dfGUIManager (GUI plug-in): the root of a GUI's controls. Nothing is drawn, so a refresh has nothing to rebuild.
using UnityEngine;

public class dfGUIManager : MonoBehaviour
{
	// Rebuilds the drawing of every GUI; the stand-in draws nothing.
	public static void RefreshAll(bool force = false)
	{
	}
}
