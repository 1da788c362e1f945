/*
 * A MonoBehaviour that stores a serialized quest index on its GameObject.
 */
using UnityEngine;

namespace Ire
{
	[System.Serializable]
	public class MotherGroup : MonoBehaviour {
		
		public int questIndex;

	}
}
