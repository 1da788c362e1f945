// Stand-in for PunRPC (Photon PUN): marks the methods that PhotonView.RPC may call.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
