namespace Ire
{
	/// <summary>
	/// 인게임 카메라 거리
	/// </summary>
	public enum CameraType
	{
		Normal = 0,
		Far,
	}
}
