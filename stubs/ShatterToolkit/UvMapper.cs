// Stand-in for ShatterToolkit.UvMapper (Shatter Toolkit plug-in): the component that would give texture coordinates to cut faces.
using UnityEngine;

namespace ShatterToolkit
{
	public class UvMapper : MonoBehaviour
	{
	}
}
