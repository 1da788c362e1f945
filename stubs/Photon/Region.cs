// Stand-in for Region (Photon PUN): a region the name server offers, with its measured ping.
public class Region
{
	public CloudRegionCode Code;
	public int Ping;

	internal Region(CloudRegionCode code)
	{
		Code = code;
	}
}
