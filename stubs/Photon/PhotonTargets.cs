// Stand-in for PhotonTargets (Photon PUN): who receives an RPC.
public enum PhotonTargets
{
	All = 0,
	Others = 1,
	AllViaServer = 5,
}
