// Stand-in for Exploder.Singleton (Exploder mesh-explosion plug-in): the one live instance of an Exploder component, none while the game is quitting.
using UnityEngine;

namespace Exploder
{
	public class Singleton<T> where T : MonoBehaviour
	{
		public static bool isQuitting = false;

		public static T Instance
		{
			get
			{
				if (isQuitting)
					return null;
				return Object.FindObjectOfType<T>();
			}
		}
	}
}
