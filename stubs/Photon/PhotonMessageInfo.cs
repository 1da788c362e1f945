// Stand-in for PhotonMessageInfo (Photon PUN): passed along with a serialized view; the scripts read nothing from it.
public struct PhotonMessageInfo
{
}
