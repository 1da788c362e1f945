// Stand-in for Exploder.Core (Exploder mesh-explosion plug-in): the explosion worker; no mesh is cut here, so none is ever made.
using UnityEngine;

namespace Exploder
{
	public class Core : MonoBehaviour
	{
	}
}
