// Stand-in for ShatterToolkit.ColorMapper (Shatter Toolkit plug-in): the component that would give vertex colours to cut faces.
using UnityEngine;

namespace ShatterToolkit
{
	public class ColorMapper : MonoBehaviour
	{
	}
}
