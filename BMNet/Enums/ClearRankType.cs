namespace BMNet
{
	// The rank of a cleared game (the client sends 1 for the fastest clear ... 6 for the slowest).
	public enum ClearRankType : byte
	{
		none = 0,
		S = 1,
		A = 2,
		B = 3,
		C = 4,
		D = 5,
		F = 6
	}
}
