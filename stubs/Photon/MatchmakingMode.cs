// Stand-in for MatchmakingMode (Photon PUN): how JoinRandomRoom picks among the matching rooms.
public enum MatchmakingMode : byte
{
	FillRoom = 0,
}
