/*
 * On Awake, sets the render queue of each child renderer's i-th material to m_queues[i], stopping
 * at whichever array is shorter; the default is one entry of 3000.
 */
using UnityEngine;

namespace Ire
{
[AddComponentMenu("Rendering/SetRenderQueue")]

public class SetRenderQueue : MonoBehaviour
{
	[SerializeField]
	protected int[] m_queues = new int[1] { 3000 };

	protected void Awake()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		foreach(Renderer renderer in renderers)
		{
			Material[] materials = renderer.materials;
			for(int i=0; i<materials.Length && i < m_queues.Length; i++)
			{
				materials[i].renderQueue = m_queues[i];
			}
		}
	}
}
}
