// Stand-in for DynamicFogAndMist.DynamicFog (Dynamic Fog & Mist image effect): a camera effect that draws nothing here.
using UnityEngine;

namespace DynamicFogAndMist
{
	public class DynamicFog : MonoBehaviour
	{
	}
}
