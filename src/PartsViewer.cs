/*
 * Destroys its own component in Awake, so it never stays attached.
 */
using UnityEngine;


namespace Ire
{
	public class PartsViewer : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
