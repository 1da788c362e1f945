// Stand-in for PhotonHandler (Photon PUN): the hidden component that does PUN's work each frame; here it delivers the loopback server's queued answers and callbacks.
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
	static PhotonHandler sp;

	public static PhotonHandler SP
	{
		get
		{
			if (sp == null)
			{
				GameObject go = new GameObject("PhotonMono");
				DontDestroyOnLoad(go);
				sp = go.AddComponent<PhotonHandler>();
			}
			return sp;
		}
	}

	void Update()
	{
		PhotonNetwork.DispatchPending();
	}

	/// <summary>Without its handler the client is gone, as when the application quits: it leaves the server.</summary>
	void OnDestroy()
	{
		if (sp == this)
			PhotonNetwork.Shutdown();
	}
}
