// Stand-in for NetworkingPeer (Photon PUN): the client's connection (state, server, app id) and the name server's region list.
using System;
using System.Collections.Generic;

public class NetworkingPeer
{
	string appId = string.Empty;
	string appVersion = string.Empty;

	internal string ServerAddress = string.Empty;
	internal ServerConnection Server = ServerConnection.MasterServer;

	public ClientState State { get; internal set; }

	/// <summary>The regions the name server offers; null until connected to it.</summary>
	public List<Region> AvailableRegions { get; private set; }

	public void SetApp(string appId, string gameVersion)
	{
		this.appId = appId;
		appVersion = gameVersion;
	}

	public bool ConnectToNameServer()
	{
		if (State != ClientState.PeerCreated)
			return false;

		State = ClientState.ConnectingToNameServer;
		Server = ServerConnection.NameServer;
		ServerAddress = "loopback name server";
		PhotonNetwork.Enqueue(delegate
		{
			if (State != ClientState.ConnectingToNameServer)
				return;
			State = ClientState.ConnectedToNameServer;
			List<Region> regions = new List<Region>();
			foreach (CloudRegionCode code in Enum.GetValues(typeof(CloudRegionCode)))
				regions.Add(new Region(code));
			AvailableRegions = regions;
		});
		return true;
	}
}
