// Stand-in for PhotonPingManager (Photon PUN): pings a region; every region answers from the loopback server.
using System.Collections;

public class PhotonPingManager
{
	public IEnumerator PingSocket(Region region)
	{
		region.Ping = PhotonNetwork.GetPing();
		yield break;
	}
}
