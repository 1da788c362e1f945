// Stand-in for Exploder.Fragment (Exploder mesh-explosion plug-in): one piece of an exploded mesh.
using UnityEngine;

namespace Exploder
{
	public class Fragment : MonoBehaviour
	{
		public MeshRenderer meshRenderer;
	}
}
