// Stand-in for Exploder.FragmentPool (Exploder mesh-explosion plug-in): the pool of explosion fragments; no mesh is cut here, so it holds none.
using System.Collections.Generic;
using UnityEngine;

namespace Exploder
{
	public class FragmentPool : MonoBehaviour
	{
		private static FragmentPool instance;

		public static FragmentPool Instance
		{
			get { return instance; }
		}

		internal static void Create()
		{
			if (instance == null)
				instance = new GameObject("FragmentRoot").AddComponent<FragmentPool>();
		}

		public List<Fragment> GetActiveFragments()
		{
			return new List<Fragment>();
		}

		void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}
	}
}
