// Stand-in for Photon.MonoBehaviour (Photon PUN): a MonoBehaviour with the photonView of its GameObject.
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView pvCache;

		/// <summary>
		/// The PhotonView on this GameObject. Scenes and prefabs give networked objects one; where none was wired
		/// the object gets its own scene view here, as the scene would have held.
		/// </summary>
		public PhotonView photonView
		{
			get
			{
				if (pvCache == null)
					pvCache = GetComponent<PhotonView>();
				if (pvCache == null)
				{
					pvCache = gameObject.AddComponent<PhotonView>();
					pvCache.viewID = PhotonNetwork.AllocateSceneViewID();
				}
				return pvCache;
			}
		}
	}
}
